/*
 * Turns on a list view's native double buffering. One window message reads the extended style
 * bits, the double-buffer bit is OR-ed in, and another message writes the result back, so extended
 * styles already set are kept.
 */
using System;
using BelnoRo.Core.Windows;

namespace BelnoRo.UI.Helpers
{
	internal static class ListViewStyles
	{
		public static void SetDoubleBuffered( IntPtr handle)
		{
			var style = GetExtendedListViewStyle( handle);
			style |= LVS_EX.LVS_EX_DOUBLEBUFFER;
			SetExtendedListViewStyle( handle, style);
		}

		private static LVS_EX GetExtendedListViewStyle( IntPtr handle)
		{
			return (LVS_EX) (int) NativeMethods.SendMessage( handle, (uint) LVM.LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, IntPtr.Zero);
		}

		private static void SetExtendedListViewStyle( IntPtr handle, LVS_EX style)
		{
			// A wParam of zero lets the message apply every bit of lParam, which is why the
			// current bits are read first and sent back along with the new one.
			NativeMethods.SendMessage( handle, (uint) LVM.LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, new IntPtr( (int) style));
		}

		private enum LVM
		{
			LVM_FIRST = 0x1000,
			LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54,
			LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55
		}

		private enum LVS_EX
		{
			LVS_EX_GRIDLINES = 1,
			LVS_EX_SUBITEMIMAGES = 2,
			LVS_EX_CHECKBOXES = 4,
			LVS_EX_TRACKSELECT = 8,
			LVS_EX_HEADERDRAGDROP = 16,
			LVS_EX_FULLROWSELECT = 32,
			LVS_EX_ONECLICKACTIVATE = 64,
			LVS_EX_TWOCLICKACTIVATE = 128,
			LVS_EX_FLATSB = 256,
			LVS_EX_REGIONAL = 512,
			LVS_EX_INFOTIP = 1024,
			LVS_EX_UNDERLINEHOT = 2048,
			LVS_EX_UNDERLINECOLD = 4096,
			LVS_EX_MULTIWORKAREAS = 8192,
			LVS_EX_LABELTIP = 16384,
			LVS_EX_BORDERSELECT = 32768,
			LVS_EX_DOUBLEBUFFER = 65536,
			LVS_EX_HIDELABELS = 131072,
			LVS_EX_SINGLEROW = 262144,
			LVS_EX_SNAPTOGRID = 524288,
			LVS_EX_SIMPLESELECT = 1048576
		}
	}
}

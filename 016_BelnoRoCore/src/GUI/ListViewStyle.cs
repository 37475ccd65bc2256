/*
 * Turns on double buffering for a native list-view window. It reads the window's extended style
 * bits, adds the double-buffer flag and writes them back. The enums mirror the Win32 list-view
 * extended-style flags and message codes, which are sent through NativeMethods.SendMessage.
 */
using System;
using BelnoRo.Core.Windows;

namespace BelnoRo.Core.GUI
{
  static class ListViewStyle
  {
    private enum LVS_EX
    {
      LVS_EX_GRIDLINES = 0x00000001,
      LVS_EX_SUBITEMIMAGES = 0x00000002,
      LVS_EX_CHECKBOXES = 0x00000004,
      LVS_EX_TRACKSELECT = 0x00000008,
      LVS_EX_HEADERDRAGDROP = 0x00000010,
      LVS_EX_FULLROWSELECT = 0x00000020,
      LVS_EX_ONECLICKACTIVATE = 0x00000040,
      LVS_EX_TWOCLICKACTIVATE = 0x00000080,
      LVS_EX_FLATSB = 0x00000100,
      LVS_EX_REGIONAL = 0x00000200,
      LVS_EX_INFOTIP = 0x00000400,
      LVS_EX_UNDERLINEHOT = 0x00000800,
      LVS_EX_UNDERLINECOLD = 0x00001000,
      LVS_EX_MULTIWORKAREAS = 0x00002000,
      LVS_EX_LABELTIP = 0x00004000,
      LVS_EX_BORDERSELECT = 0x00008000,
      LVS_EX_DOUBLEBUFFER = 0x00010000,
      LVS_EX_HIDELABELS = 0x00020000,
      LVS_EX_SINGLEROW = 0x00040000,
      LVS_EX_SNAPTOGRID = 0x00080000,
      LVS_EX_SIMPLESELECT = 0x00100000
    }

    private enum LVM
    {
      LVM_FIRST = 0x1000,
      LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54,
      LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55
    }

    public static void SetDoubleBuffered(IntPtr handle)
    {
      // Reading, modifying and writing back keeps any extended styles already set, such as grid
      // lines or full-row select.
      LVS_EX styles = GetExtendedListViewStyle(handle);
      styles |= LVS_EX.LVS_EX_DOUBLEBUFFER;
      SetExtendedListViewStyle(handle, styles);
    }

    private static LVS_EX GetExtendedListViewStyle(IntPtr handle)
    {
      // The current style bits come back as the message result, with both parameters unused.
      return (LVS_EX)(int) NativeMethods.SendMessage(handle, (uint) LVM.LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero,
                                                IntPtr.Zero);
    }

    private static void SetExtendedListViewStyle(IntPtr handle, LVS_EX style)
    {
      // A wParam of zero acts as a mask covering all styles, so lParam replaces the whole set.
      // That is why the current bits were merged in first.
      NativeMethods.SendMessage(handle, (uint) LVM.LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, (IntPtr)(int) style);
    }
  }
}

/*
 * Registers and unregisters window handles and parses Windows Forms messages passed by reference.
 */
using System;
using System.Windows.Forms;

namespace BelnoRo.Core.Windows
{
	public interface IMessageParser
	{
		void RegisterHandle(IntPtr handle);

		void ParseMessages(ref Message m);

		void UnregisterHandle(IntPtr handle);
	}
}

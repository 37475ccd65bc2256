/*
 * Mouse-wheel messages on this user control are pointed at the nearest ScrollableControl ancestor
 * by rewriting the message's window handle.
 */
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
   public class CustomUserControl : UserControl
   {
      protected override void WndProc(ref Message m)
      {
         if (m.Msg == WindowsMessageIDs.WM_MOUSEWHEEL)
         {
            Control parent = this;
            // The do-while steps up before its first test, so this control is never picked, even
            // though a UserControl is itself a ScrollableControl.
            do
            {
               parent = parent.Parent;
            } while (parent != null && !(parent is ScrollableControl));

            if (parent != null)
            {
               m.HWnd = parent.Handle;
            }
         }

         base.WndProc(ref m);
      }
   }
}

/*
 * Retargets mouse-wheel messages from this group box to its nearest ScrollableControl ancestor by
 * rewriting the message's window handle before base handling runs; other messages pass unchanged.
 */
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
   public class CustomGroupBox : GroupBox
   {
      protected override void WndProc(ref Message m)
      {
         if (m.Msg == WindowsMessageIDs.WM_MOUSEWHEEL)
         {
            Control parent = this;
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

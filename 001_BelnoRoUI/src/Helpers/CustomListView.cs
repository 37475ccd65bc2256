/*
 * Mouse-wheel messages reaching this list view get their window handle set to the closest
 * ScrollableControl ancestor before base handling; without such an ancestor, nothing changes.
 */
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
   public class CustomListView : ListView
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

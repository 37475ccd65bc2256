/*
 * Win32 message ID constants compared against Message.Msg in WndProc overrides.
 */
namespace BelnoRo.UI.Helpers
{
   public class WindowsMessageIDs
   {
      public const int WM_MOUSEWHEEL = 522;
   }
}

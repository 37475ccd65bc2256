/*
 * Treats both the normal start and the quick-test start as start actions.
 */
namespace BelnoRo.UI.Measurements
{
    internal static class StartActionExtensions
    {
        internal static bool IsStartAction(this StartAction action)
        {
            return action == StartAction.Start || action == StartAction.StartQuickTest;
        }
    }
}

namespace BelnoRo.UI.Helpers
{
    /// <summary>
    /// Diffrent states in which an X can be drawn on a tab
    /// </summary>
    public enum TabCloseState
    {
        /// <summary>
        /// Normal is the first member, so a default TabCloseState value is Normal.
        /// </summary>
        Normal,     // Tab is drawn normally
        DontClose,  // Tab should not be drawn with a close X
        MouseOver   // The mouse is currently over the tab, but not the X, so draw the X highlighted
    }
}

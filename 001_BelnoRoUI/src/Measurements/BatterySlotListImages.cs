namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Indexes of the slot state images in the device list's and the tab control's image lists.
    /// </summary>
    internal enum BatterySlotListImages
    {
        GrayPause = 0,
        GrayStop = 1,
        GreenPlay = 2,
        GreenCharge = 2,
        GreenPlayWithWarning = 3,
        GreenPlayWithSuccess = 4,
        BlackQuestionMark = 6,
        Hourglass = 7
    }
}

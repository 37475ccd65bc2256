namespace BelnoRo.UI.Measurements
{
    internal static class Ribbon
    {
        /// <summary>
        /// Indexes of the special images of the main tab control's image list (from
        /// SpecialImageOffset on, shown the same whether selected or not).
        /// </summary>
        internal enum PageImage
        {
            Save = 16,
            MeasurementList = 17,
            WhatsNew = 18
        }
    }
}

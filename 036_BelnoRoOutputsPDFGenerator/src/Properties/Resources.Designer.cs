namespace BelnoRo.Outputs.PDFGenerator.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx: the logo drawn into each page footer.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("BelnoRo.Outputs.PDFGenerator.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap ba500logo => (Bitmap)ResourceManager.GetObject(nameof(ba500logo), Culture);
    }
}

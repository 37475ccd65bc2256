using System.Drawing;

namespace BelnoRo.Logic
{
    /// <summary>
    /// Draws the result graphs for a report (AnalysisResults hands them to the output plug-ins).
    /// </summary>
    public interface IImageProvider
    {
        Bitmap GetChargeGraph(Rectangle size);
        Bitmap GetDischargeTimeGraph(Rectangle size);
        Bitmap GetDischargeCapacityGraph(Rectangle size);
    }
}

/*
 * Origin of a data point, as reported by ITimeData.Source and providers.
 */
namespace BelnoRo.Core.Data
{
    public enum DataSource
    {
        MeasurementPCB,
        Inverter,
        BMS,
        AnalysisResults
    }
}

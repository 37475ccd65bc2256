using System.IO;
using System.Reflection;
using BelnoRo.Logic;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.Tests
{
    /// <summary>
    /// A slot whose results go to a result store of its own (a new temporary file), for measurement
    /// steps that store their results through the slot.
    /// </summary>
    public static class ResultStore
    {
        public static BatterySlot NewSlot()
        {
            var slot = new BatterySlot();
            var database = new AnalysisDatabase(Path.GetTempFileName(), false, true, slot);
            slot.AnalysisResults = (AnalysisResults)typeof(AnalysisResults).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(AnalysisDatabase) }, null).Invoke(new object[] { database });
            return slot;
        }
    }
}

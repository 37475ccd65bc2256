/*
 * Reduces a slot's quick test to one validated value, the first entry produced by dictifying all
 * of its measurement data. If that fails, the slot's results are flagged invalid, a warning is
 * logged, and placeholder data from the resistance discharge step supplies the returned values
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;

namespace BelnoRo.Logic.Measurement.CustomValidators
{
  public class QuickTestValidator : CustomValidator
  {
    protected override ValidatableValue[] _Validate(BatterySlot slot)
    {
      AnalysisResults results = slot.AnalysisResults;
      AnalysisParameters parameters = slot.AnalysisParameters;

      ValidatableValue[] ret;

      try
      {
        DictifyCache dictifyCache = new DictifyCache();
        List<IMeasurementData> list = results.GetMeasurementData();
        // just get the first value
        ValidatableValue cap = list.SelectMany(md => md.Dictify(slot, Settings.Current.GetNewSettingsHandler(), ReadMode.All, dictifyCache)).First().Value;
        ret = new[] {cap};
        ObjectPool.ClearList(list);
      }
      catch (Exception ex)
      {
        Logger.Log(Source.Global, ex, "Failed to process quick test measurement");
        results.MarkInvalid = true;
        results.LogSlotMessage(MessageType.Warning, Strings.StateAnalysisCompleted, TimeSpan.Zero, Strings.TestIncomplete);

        // The match is a case-sensitive substring test on the generator name, and the first
        // matching step wins.
        IMeasurementPlugin step = parameters.Measurement.GetDischargeSteps(parameters.Battery).FirstOrDefault(s=>s.GeneratorName.Contains("Resistance"));
        
        if (step == null) return null;
        
        // CreateInvalidData fills ret through its out parameter, so after a failure the returned
        // values come from that step.
        slot.StoreMeasurmentData(step.CreateInvalidData(out ret));
      }

      return ret;
    }

    public override string ToString()
    {
      return "Custom Validator: Quick test validator";
    }
  }
}

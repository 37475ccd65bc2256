/*
 * Holds the one current value the plugin uses, which starts at 6.0 A for every new instance.
 */
using System;

namespace BelnoRo.Measurements.SingleWarrantyEvaluation
{
    [Serializable]
    public class SingleWarrantyEvaluationSettings
    {
        public SingleWarrantyEvaluationSettings()
        {
            ConstantCurrent = 6.0;
        }

        public double ConstantCurrent
        {
            get;
            set;
        }
    }
}

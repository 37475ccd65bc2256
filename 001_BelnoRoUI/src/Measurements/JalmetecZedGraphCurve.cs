using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Describes one curve of a <see cref="JalmetecZedGraphControl"/> and keeps the values added
    /// to it, from which the control scales the curve's axis. A curve either shows its own axis or
    /// shares the axis of the curve at <see cref="LinkScaleWithCurve"/>.
    /// </summary>
    internal class JalmetecZedGraphCurve
    {
        private readonly double _minimumVisibleValue;
        private double _sum;
        private int _count;

        /// <summary>
        /// A curve with its own axis.
        /// </summary>
        public JalmetecZedGraphCurve(string curveName, string yAxisName, Color color, double stepSize, double location, double minimumValue)
            : this(curveName, yAxisName, color, stepSize, location, minimumValue, double.NegativeInfinity)
        {
        }

        /// <summary>
        /// A curve with its own axis that is shown only once a value reaches minimumVisibleValue.
        /// </summary>
        public JalmetecZedGraphCurve(string curveName, string yAxisName, Color color, double stepSize, double location, double minimumValue, double minimumVisibleValue)
        {
            CurveName = curveName;
            YAxisName = yAxisName;
            Color = color;
            StepSize = stepSize;
            Location = location;
            MinimumValue = minimumValue;
            _minimumVisibleValue = minimumVisibleValue;
            DisplayAxis = true;
            LinkScaleWithCurve = -1;
            ResetValues();
        }

        /// <summary>
        /// A curve drawn on the axis of the curve at index linkScaleWithCurve.
        /// </summary>
        public JalmetecZedGraphCurve(string curveName, Color color, int linkScaleWithCurve)
            : this(curveName, curveName, color, 1, 1, 0)
        {
            DisplayAxis = false;
            LinkScaleWithCurve = linkScaleWithCurve;
        }

        public string CurveName { get; }
        public string YAxisName { get; }
        public Color Color { get; }
        public double StepSize { get; }
        public double Location { get; }
        public double MinimumValue { get; }
        public bool DisplayAxis { get; }
        public int LinkScaleWithCurve { get; }

        /// <summary>
        /// Only the axis of the main curve (index 0) shows its grid.
        /// </summary>
        public bool MajorGridVisable => CurveIndex == 0;

        public int CurveIndex { get; set; }
        public List<JalmetecZedGraphCurve> LinkedChannels { get; set; } = new List<JalmetecZedGraphCurve>();

        /// <summary>
        /// Index of the linked curve whose values scale this curve's axis; -1 not chosen yet, -2
        /// none available.
        /// </summary>
        public int ScaleFromLinkedCurve { get; set; } = -1;

        public double MaxValue { get; private set; }
        public double AverageValue => _count == 0 ? 0 : _sum / _count;

        /// <summary>
        /// The highest value of this curve and of the curves drawn on its axis.
        /// </summary>
        public double AllMaxValue => LinkedChannels.Select(c => c.MaxValue).Concat(new[] { MaxValue }).Max();

        /// <summary>
        /// The average over the values of this curve and of the curves drawn on its axis.
        /// </summary>
        public double AllAverageValue
        {
            get
            {
                var count = _count + LinkedChannels.Sum(c => c._count);
                return count == 0 ? 0 : (_sum + LinkedChannels.Sum(c => c._sum)) / count;
            }
        }

        public bool Visible => MaxValue >= _minimumVisibleValue;

        public void AddValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return;
            MaxValue = Math.Max(MaxValue, value);
            _sum += value;
            _count++;
        }

        public void ResetValues()
        {
            MaxValue = double.MinValue;
            _sum = 0;
            _count = 0;
        }
    }
}

/*
 * Plots measurement curves over elapsed time: curve 0 uses the left Y axis, and every later curve
 * has its own Y2 axis at the same index. InitializeGraph stores the fixed curves, and
 * InitializeCurveBasics rebuilds the axes, line items and scale links from _curves. Dynamic data
 * providers append further curves and rerun that rebuild, which clears all plotted points. Each
 * point goes through AddPoint into both the LineItem and the matching curve object.
 * UpdateGraphScales then raises each axis maximum in whole step sizes from the curve's max and
 * average values, or copies the maximum of a linked axis. CreateBitmapFromGraph renders a cloned
 * pane with print fonts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Properties;
using BelnoRo.Text;
using ZedGraph;

namespace BelnoRo.UI.Measurements {
    internal class JalmetecZedGraphControl : ZedGraphControl {
        /// <summary>
        /// Serves both as the zero minimum for axes and scrolling and as the curve offset for the
        /// fixed curves. The private AddPoint advances _maxXValue only when the offset equals this
        /// value.
        /// </summary>
        private const int DefaultOffset = 0;

        private const int FontSizeGraphHeader = 16;
        private const int FontSizeGraphNormal = 12;
        private const int FontSizeGraphLedgend = 9;

        private const int FontSizePrintGraphHeader = 20;
        private const int FontSizePrintGraphNormal = 15;

        /// <summary>
        /// Fraction of the data range that ZedGraph pads at each end of an auto-scaled axis. It
        /// applies only until an explicit Scale.Max is set.
        /// </summary>
        private const double Grace = 0.1;
        /// <summary>
        /// Passed as the location to CalculateScale for the X axis, so the newest point lands at
        /// about 95% of the axis width. With a step of 10, a max X of 95 gives 95/0.95/10 = 10, so
        /// the scale is 100. A max X of 96 gives 10.1, which rounds up to 11, so the scale is 110.
        /// </summary>
        private const double MaximumXAxisFill = 0.95;

        /// <summary>
        /// Comes from the X-axis curve. ResetAll sets the X maximum to one step, and
        /// UpdateXAxisScale grows it in multiples of this value.
        /// </summary>
        private double _xAxisStepSize;
        /// <summary>
        /// Parallel to _curves: _lines[i] draws _curves[i] on axis i. AddCurves rebuilds the list.
        /// </summary>
        private List<LineItem> _lines;
        /// <summary>
        /// Largest X value added for the fixed curves. Points added at a nonzero offset (dynamic
        /// curves and FixDemoDraw) do not move it.
        /// </summary>
        private double _maxXValue;
        /// <summary>
        /// Number of curves given to InitializeGraph. Curves at or beyond this index are dynamic;
        /// RemoveAllDynamicCurves drops them, and RemoveLastPoints never trims them.
        /// </summary>
        private int _initialCurves;

        /// <summary>
        /// Kept so that SetPreviousCycle adds the banner only once and ResetAll can remove that
        /// exact object.
        /// </summary>
        private TextObj _previousCycleText;

        /// <summary>
        /// Maps each provider to the index of its first curve in _curves, and records whether a
        /// first sample from it has been accepted.
        /// </summary>
        private readonly Dictionary<IDynamicDataProvider, DynamicDataInfo> _dynamicDataOffsets = new Dictionary<IDynamicDataProvider, DynamicDataInfo>();

        /// <summary>
        /// Last values drawn in straight-line mode, compared by index with the next sample; holds
        /// up to 30 values.
        /// </summary>
        private readonly double[] _lastPoints = new double[30];
        private readonly List<JalmetecZedGraphCurve> _curves = new List<JalmetecZedGraphCurve>();
        private class DynamicDataInfo {
            public int Offset { get; set; }
            public bool Initialized { get; set; }
        }

        public JalmetecZedGraphControl() {
            SetDefaultGraphSettings();
        }

        /// <summary>
        /// The scroll minimums of 0 stop panning below the origin on the X, Y and Y2 axes.
        /// PointDateFormat shows hover values in hours, minutes and seconds.
        /// </summary>
        private void SetDefaultGraphSettings() {
            IsShowPointValues = true;
            IsZoomOnMouseCenter = true;

            IsSynchronizeYAxes = true;

            ScrollMinX = DefaultOffset;
            ScrollMinY = DefaultOffset;
            ScrollMinY2 = DefaultOffset;

            IsShowPointValues = true;
            PointDateFormat = "[hh]:[mm]:[ss]";

            SetGraphZoomSettings();

            XDate xmin = new XDate((double)DefaultOffset);

            ScrollMinX = xmin;
        }

        /// <summary>
        /// The mouse wheel zooms only while Control is held, by half a step at a time. The
        /// ZoomEvent handler lets scales be recomputed once the view is fully unzoomed.
        /// </summary>
        private void SetGraphZoomSettings() {
            IsEnableWheelZoom = true;
            ZoomModifierKeys = Keys.Control;
            ZoomStepFraction = 0.5;
            ZoomEvent += JalmetecZedGraphControl_ZoomEvent;
        }

        private void DisableVerticalZoomingAndPanning() {
            IsEnableVZoom = false;
            IsEnableVPan = false;
        }

        /// <summary>
        /// The curves are appended before the pane and curve setup, because InitializeCurveBasics
        /// reads _curves. xAxis supplies only the X axis title, colour and step size; it is not
        /// itself plotted.
        /// </summary>
        public void InitializeGraph(string title, JalmetecZedGraphCurve xAxis, JalmetecZedGraphCurve[] curves) {
            _curves.AddRange(curves);
            _initialCurves = curves.Length;
            _xAxisStepSize = xAxis.StepSize;

            Initialize(title, xAxis);
            InitializeCurveBasics();
        }

        private void Initialize(string title, JalmetecZedGraphCurve xAxis) {
            InitializePaneDefaults(title, xAxis);
            SetBackGroundColor();
            SetLogo();
        }

        /// <summary>
        /// The title stays hidden on screen; SetPrintSettingsForPane makes it visible only in the
        /// rendered bitmap.
        /// </summary>
        private void InitializePaneDefaults(string title, JalmetecZedGraphCurve xAxis) {
            GraphPane.Title.Text = title;
            GraphPane.Title.FontSpec.FontColor = JalmetecColors.Blue;
            GraphPane.Title.FontSpec.IsBold = true;
            GraphPane.Title.FontSpec.Size = FontSizeGraphHeader;
            GraphPane.Title.IsVisible = false;

            GraphPane.Legend.Position = LegendPos.InsideBotLeft;
            GraphPane.Legend.Location.Rect = new RectangleF(1.0f, 1.0f, 1.0f, 0.1f);
            GraphPane.Legend.Border = new Border(false, Color.Black, 1.0f);
            GraphPane.Legend.FontSpec.Size = FontSizeGraphLedgend;

            GraphPane.IsFontsScaled = false;

            SetDefaultAxisSettings(GraphPane.XAxis, xAxis);

            // A date-type X axis with a fixed "H:mm:ss" format shows X values as elapsed clock
            // time. FormatAuto is off so ZedGraph does not pick its own format.
            GraphPane.XAxis.Type = AxisType.Date;
            GraphPane.XAxis.Scale.FontSpec.IsItalic = true;
            GraphPane.XAxis.Title.FontSpec.IsItalic = true;
            GraphPane.XAxis.Scale.FormatAuto = false;
            GraphPane.XAxis.Scale.Format = "H:mm:ss";
        }

        /// <summary>
        /// Each axis is coloured like its curve so the many Y2 axes can be matched to their lines.
        /// Min and max start as automatic with Grace padding until ResetScale or UpdateGraphScales
        /// set explicit values.
        /// </summary>
        private static void SetDefaultAxisSettings(Axis axis, JalmetecZedGraphCurve curve) {
            axis.Title.Text = curve.YAxisName;
            axis.IsVisible = curve.DisplayAxis;

            axis.Title.FontSpec.FontColor = curve.Color;
            axis.Title.FontSpec.Size = FontSizeGraphNormal;
            axis.MajorGrid.IsVisible = curve.MajorGridVisable;
            axis.MajorTic.IsOpposite = false;
            axis.MinorTic.IsOpposite = false;
            axis.Scale.FontSpec.FontColor = curve.Color;
            axis.Scale.FontSpec.Size = FontSizeGraphNormal;
            axis.Scale.Align = AlignP.Inside;

            axis.Scale.MinAuto = true;
            axis.Scale.MaxAuto = true;

            axis.Scale.MinGrace = Grace;
            axis.Scale.MaxGrace = Grace;
        }

        private void SetBackGroundColor() {
			// A 90-degree gradient fills the pane vertically. The legend fill has alpha 0, so the
			// chart colour shows through it.
			GraphPane.Fill = new Fill(JalmetecColors.LightOrange0, JalmetecColors.LightOrange1, 90.0f);
			GraphPane.Chart.Fill = new Fill(JalmetecColors.LightOrange2);
			GraphPane.Legend.Fill = new Fill(Color.FromArgb(0, JalmetecColors.LightOrange2));
        }

        private void SetLogo() {
            Bitmap bitmap = Resources.JALMETEC_logo_black250_Dim;
            // The position is a fraction of the chart rectangle, anchored at its bottom-right
            // corner, and the logo is drawn behind the axes.
            RectangleF pos = new RectangleF(0.88f, 0.90f, 0.11f, 0.08f);

            ImageObj image = new ImageObj(bitmap, pos) {
                Location =  {
                    CoordinateFrame = CoordType.ChartFraction,
                    AlignH = AlignH.Right,
                    AlignV = AlignV.Bottom
                },
                ZOrder = ZOrder.D_BehindAxis
            };
            GraphPane.GraphObjList.Add(image);
        }

        internal void SetDemoDeviceGraph() {
            // A large translucent rotated watermark in the centre of the pane. It is not tracked,
            // so ResetAll leaves it in place, and each call adds another copy.
            TextObj text = new TextObj("DEMO", 0.5, 0.5) {
                Location =  {
                    AlignH = AlignH.Center,
                    AlignV = AlignV.Center,
                    CoordinateFrame = CoordType.PaneFraction
                },
                FontSpec = {
                    Angle = 30.0f,
                    FontColor = Color.FromArgb(80, 255, 100, 100),
                    IsBold = true,
                    Size = 100,
                    Border = {IsVisible = false},
                    Fill = {IsVisible = false}
                },
                ZOrder = ZOrder.H_BehindAll
            };
            GraphPane.GraphObjList.Add(text);
        }

		internal void SetPreviousCycle() {
			// Returns early when the banner is already shown; repeated calls add nothing until
			// ResetAll removes the banner and nulls the field.
			if (_previousCycleText != null) {
				return;
			}

			const double XPos = 0.5;
			const double YPos = 0.1f;

			_previousCycleText = new TextObj(Strings.PreviousAnalysisCycle, XPos, YPos) {
				Location = {
					AlignH = AlignH.Center,
					AlignV = AlignV.Center,
					CoordinateFrame = CoordType.PaneFraction
				},
				FontSpec = {
					Angle = 0.0f,
					FontColor = Color.FromArgb(100, SystemColors.HotTrack),
					IsBold = true,
					Size = 50,
					Border = { IsVisible = false },
					Fill = { IsVisible = false }
				},
				ZOrder = ZOrder.H_BehindAll
			};
			GraphPane.GraphObjList.Add(_previousCycleText);
		}

        /// <summary>
        /// The order matters: axes must exist before SetAxisDefaults and CreateLineItem address
        /// them by index, links are built once the curves are indexed, and ResetAll needs the new
        /// _lines. Running this again discards every plotted point.
        /// </summary>
        private void InitializeCurveBasics() {
            CreateDynamicAxis();
            SetAxisDefaults();
            AddCurves();
            UpdateCurveLinks();
            ResetAll();
        }

        private void CreateDynamicAxis() {
            if (GraphPane == null) {
                throw new ArgumentNullException(nameof(GraphPane));
            }
            if (GraphPane.Y2AxisList == null) {
                throw new ArgumentNullException(nameof(GraphPane.Y2AxisList));
            }

            // Keeps only Y2AxisList[0], the pane's own Y2 axis, and then adds one axis for each
            // curve from index 1. As a result, Y2AxisList[i] belongs to curve i, and index 0 is
            // never used by a curve.
            while (GraphPane.Y2AxisList.Count > 1) {
                GraphPane.Y2AxisList.RemoveAt(1);
            }

            for (int i= 1; i < _curves.Count; i++) {
                GraphPane.AddY2Axis(_curves[i].CurveName);
            }
        }

        private void SetAxisDefaults() {
            for (int i = 0; i < _curves.Count; i++) {
                JalmetecZedGraphCurve curve = _curves[i];
                SetDefaultAxisSettings(GetAxis(i), curve);
            }
        }

        private Axis GetAxis(int idx) {
            return GetAxis(idx, GraphPane);
        }

        /// <summary>
        /// Index 0 maps to the left Y axis; any other index maps to the Y2 axis at the same
        /// position, as laid out by CreateDynamicAxis.
        /// </summary>
        private static Axis GetAxis(int idx, GraphPane pane) {
            return idx == 0 ? pane.YAxis : pane.Y2AxisList[idx];
        }

        private void AddCurves() {
            _lines = new List<LineItem>(_curves.Count);
            ClearLineItems();

            for (int i = 0; i < _curves.Count; i++) {
                JalmetecZedGraphCurve curve = _curves[i];

                // CurveIndex records the curve's position in the lists. SetVisibilityOnCurve and
                // the linked-curve lookup in UpdateYAxisByValues use it to reach the matching line
                // and axis.
                curve.CurveIndex = i;
                curve.ResetValues();

                _lines.Add(CreateLineItem(curve.CurveName, curve.Color, i));

                if (i == 0) {
                    _lines[i].Line.Width = 2;
                }
            }
        }

        private void ClearLineItems() {
            GraphPane.CurveList.Clear();
        }

        private LineItem CreateLineItem(string label, Color color, int yIdx) {
            LineItem lineItem = GraphPane.AddCurve(label, new PointPairList(), color, SymbolType.None);
            // Curves after the first are bound to the Y2 axis at their own index.
            if (yIdx > 0) {
                lineItem.IsY2Axis = true;
                lineItem.YAxisIndex = yIdx;
            }
            return lineItem;
        }

        private void UpdateCurveLinks() {
            // Each curve gets the curves whose LinkScaleWithCurve points at it.
            // ScaleFromLinkedCurve is reset to -1, meaning no borrowed scale has been chosen yet.
            for (int i= 0; i < _curves.Count; i++) {
                JalmetecZedGraphCurve curve = _curves[i];
                curve.LinkedChannels = GetLinkedChannels(i);
                curve.ScaleFromLinkedCurve = -1;
            }
        }

        private List<JalmetecZedGraphCurve> GetLinkedChannels(int idx) {
            return _curves.Where(c => c.LinkScaleWithCurve == idx).ToList();
        }

        private void JalmetecZedGraphControl_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState) {
            // Scale updates are skipped while zoomed, so they are caught up once the zoom stack is
            // empty again.
            if (!IsZoomed) {
                UpdateGraphScales();
            }
        }

		/// <summary>
		/// Leaves the view alone while zoomed or while a mouse button is down, so a drag is not
		/// disturbed. A NullReferenceException is swallowed, but the finally block still applies
		/// any scale already changed through AxisChange.
		/// </summary>
		public void UpdateGraphScales() {
			bool changed = false;

			if (GraphPane == null) {
				return;
			}

			try {
				if (IsZoomed || MouseButtons != MouseButtons.None) {
					return;
				}

				UpdateXAxisScale(ref changed);

				// Curves are visited in index order, so a curve linked to a lower index copies
				// that axis after it has been updated in this pass.
				foreach (JalmetecZedGraphCurve curve in _curves) {
					UpdateYAxisScale(curve, ref changed);
				}
			}
			catch (NullReferenceException) {
				// Do nothing
			}
			finally {
				if (changed) {
					AxisChange();
				}
			}
		}

		private void UpdateXAxisScale(ref bool changed) {
			double scale = GetMaxScale(GraphPane.XAxis);

			if (!CalculateScale(_maxXValue, _maxXValue, _xAxisStepSize, MaximumXAxisFill, ref scale)) {
				return;
			}

			GraphPane.XAxis.Scale.Max = scale;
			changed = true;
		}

		private static double GetMaxScale(Axis axis) {
			return axis.Scale.Max;
		}
		private void UpdateYAxisScale(JalmetecZedGraphCurve curve, ref bool changed) {
			// A negative LinkScaleWithCurve means the curve scales from its own values; any other
			// value names the curve whose axis maximum it copies.
			if (curve.LinkScaleWithCurve < 0) {
				UpdateYAxisByValues(curve, ref changed);
			}
			else {
				UpdateYAxisFromLink(curve);
			}
		}

		private void UpdateYAxisByValues(JalmetecZedGraphCurve curve, ref bool changed) {
			Axis axis = GetAxis(curve.CurveIndex);
			double scale = GetMaxScale(axis);

			// When this curve's max exceeds its MinimumValue, it scales from its own data.
			// Otherwise it borrows the values of a curve linked to it.
			if (curve.AllMaxValue > curve.MinimumValue) {
				if (!CalculateScale(curve.AllAverageValue, curve.AllMaxValue, curve.StepSize, curve.Location, ref scale)) {
					return;
				}

				axis.Scale.Max = scale;
				changed = true;
			}
			else {
				// -1 means no link has been chosen yet. The first linked curve whose MaxValue
				// exceeds this curve's MinimumValue is chosen and kept. If none qualifies, the
				// value stays -1 and the check runs again next time. -2 marks a curve with no
				// linked curves and is not rechecked until UpdateCurveLinks runs.
				if (curve.ScaleFromLinkedCurve == -1) {
					if (curve.LinkedChannels.Count > 0) {
						try {
							int[] linkedChannels = curve.LinkedChannels
							  .Where(c => (c.MaxValue > curve.MinimumValue)).Select(c => c.CurveIndex).ToArray();

							if (linkedChannels.Any()) {
								curve.ScaleFromLinkedCurve = linkedChannels.First();
							}
						}
						catch (Exception) {
							curve.ScaleFromLinkedCurve = -1;
						}
					}
					else {
						curve.ScaleFromLinkedCurve = -2;
					}
				}

				if (curve.ScaleFromLinkedCurve >= 0) {
					JalmetecZedGraphCurve link = _curves[curve.ScaleFromLinkedCurve];

					// Uses the linked curve's values with this curve's own step size and location.
					if (!CalculateScale(link.AllAverageValue, link.AllMaxValue, curve.StepSize, curve.Location, ref scale)) {
						return;
					}

					axis.Scale.Max = scale;
					changed = true;
				} else {
					if (curve.Visible == false) {
						ChangeVisibility(curve.CurveName, curve.Visible);
					}
				}
			}
		}

		/// <summary>
		/// Rounds up both max/step and average/location/step and keeps the larger, never less than
		/// one step. For example, average 30, max 45, step 10 and location 0.5 give ceil(6) = 6 and
		/// ceil(4.5) = 5, so the scale is 60. It returns true only when the scale moved by more
		/// than 1e-6.
		/// </summary>
		private static bool CalculateScale(double averageValue, double maxValue, double stepSize, double location, ref double scale) {
			double oldScale = scale;
			double curveLocation = Math.Ceiling(averageValue / location / stepSize);
			double curveValue = Math.Ceiling(maxValue / stepSize);

			scale = Math.Max(curveValue, curveLocation) * stepSize;

			if (scale < stepSize) {
				scale = stepSize;
			}

			return Math.Abs(oldScale - scale) > 0.000001;
		}

		private void UpdateYAxisFromLink(JalmetecZedGraphCurve curve) {
			Axis current = GetAxis(curve.CurveIndex);
			Axis link = GetAxis(curve.LinkScaleWithCurve);

			// Copies the linked axis maximum as it is at this moment.
			current.Scale.Max = GetMaxScale(link);
		}

		public bool IsZoomed => GraphPane?.ZoomStack != null && !GraphPane.ZoomStack.IsEmpty;

		/// <summary>
		/// Pops every zoom state, restoring the unzoomed view.
		/// </summary>
		public void ResetZoom() {
			RestoreZoomStack(GraphPane);
		}

        /// <summary>
        /// The provider's curves start at the current curve count, so its values map to consecutive
        /// curves. Colours cycle, so with 3 colours the fifth descriptor gets colors[1]. Adding the
        /// same provider twice throws from Dictionary.Add, and the rebuild clears all plotted data.
        /// </summary>
        internal void AddDynamicDataProvider(IDynamicDataProvider provider, Color[] colors) {
            int i = 0;

		    _dynamicDataOffsets.Add(provider, new DynamicDataInfo {
                Offset = _curves.Count
            });

            foreach (IDynamicDataDescription descriptor in provider.DataDescription) {
                CreateDynamicCurve(descriptor, colors[i++ % colors.Length]);
            }

            InitializeCurveBasics();
        }

        private void CreateDynamicCurve(IDynamicDataDescription description, Color color) {
            // A descriptor with YType None keeps idx 0. Otherwise idx is the first displayed curve
            // whose axis title matches; when there is none (-1), the curve gets its own axis name,
            // step size, offset and minimum for its type. In every other case the three-argument
            // constructor receives the index of an existing curve.
            int idx = 0;

            if (description.YType != DynamicDataTypes.None) {
                idx = GetAxisIndex(description.YTypeNameWithUnit);
            }

		    JalmetecZedGraphCurve newCurvePoint = idx < 0
                ? new JalmetecZedGraphCurve(description.YFullDescription, description.YTypeNameWithUnit, color,
                    AnalysisResultsInsideTab.GetDynamicTypeStepSize(description.YType),
                    AnalysisResultsInsideTab.GetDynamicTypeOffset(description.YType),
                    AnalysisResultsInsideTab.GetDynamicTypeMinimumValue(description.YType))
                : new JalmetecZedGraphCurve(description.YFullDescription, color, idx);

            _curves.Add(newCurvePoint);
        }

        public void AddDynamicData(double xValue, IDynamicDataProvider provider, IDynamicData[] values) {
            DynamicDataInfo info;

            // Samples from a provider that was never registered are ignored.
            if (!_dynamicDataOffsets.TryGetValue(provider, out info)) {
                return;
            }

            // Until a provider's first sample is accepted, a sample containing any NaN is dropped
            // whole; after that, NaN values are passed on. Value i goes to curve Offset + i, so
            // values must follow the DataDescription order.
            if (!info.Initialized) {
                if (values.Any(v => double.IsNaN(v.RawYValue))) {
                    return;
                }
            }

            info.Initialized = true;
            AddPoint(xValue, info.Offset, values.Select(value => value.RawYValue).ToArray());
        }

	    internal void RemoveAllDynamicCurves() {
            _dynamicDataOffsets.Clear();

            // Truncates _curves back to the fixed curves, and the rebuild clears all points,
            // including the fixed curves' points.
            while (_curves.Count > _initialCurves) {
                _curves.RemoveAt(_initialCurves);
            }

            InitializeCurveBasics();
        }

        public Bitmap CreateBitmapFromGraph(Rectangle docSize) {
            // Works on a clone so that the print fonts and the zoom reset do not change the
            // on-screen pane.
            GraphPane graphPaneClone = GraphPane.Clone();

            SetPrintSettingsForPane(graphPaneClone);
            SetAxisVisable(graphPaneClone);
            RestoreZoomStack(graphPaneClone);

            return RenderBitmap(graphPaneClone, docSize);
        }

        private static void SetPrintSettingsForPane(GraphPane pane) {
            pane.IsPenWidthScaled = true;
            pane.IsFontsScaled = false;
            pane.Border.IsVisible = false;
            pane.Margin.All = 0;
            pane.Title.FontSpec.Size = FontSizePrintGraphHeader;
            pane.Title.IsVisible = true;

            pane.Legend.FontSpec.Size = FontSizeGraphLedgend;
            pane.XAxis.Title.FontSpec.Size = FontSizePrintGraphNormal;
            pane.YAxis.Title.FontSpec.Size = FontSizePrintGraphNormal;
        }

        /// <summary>
        /// Applies DisplayAxis and Visible to the clone. This relies on CurveList following the
        /// _curves order, which AddCurves establishes.
        /// </summary>
        private void SetAxisVisable(GraphPane pane) {
            for (int i = 0; i < _curves.Count; i++) {
                JalmetecZedGraphCurve curve = _curves[i];
                Axis axis = GetAxis(i, pane);
                axis.Title.FontSpec.Size = FontSizePrintGraphNormal;
                axis.IsVisible = curve.DisplayAxis;

                pane.CurveList[i].IsVisible = curve.Visible;
                pane.CurveList[i].Label.IsVisible = curve.Visible;
            }
        }

        private static void RestoreZoomStack(GraphPane pane) {
            pane.ZoomStack.PopAll(pane);
        }

        private Bitmap RenderBitmap(PaneBase pane, Rectangle docSize) {
            // Width is doubled and height becomes two-thirds with integer division first: a height
            // of 300 gives 200, and 100 gives 33*2 = 66.
            float renderSizeWidth = docSize.Width * 2;
            float renderSizeHeight = docSize.Height / 3 * 2;

            Graphics graphics = CreateGraphics();
            pane.ReSize(graphics, new RectangleF(0, 0, renderSizeWidth, renderSizeHeight));
            pane.Draw(graphics);

            // Drawing goes onto the control's own Graphics, so toggling Visible forces the control
            // to repaint its normal view.
            RemoveCopyFromScreen();

            return pane.GetImage();
        }

        private void RemoveCopyFromScreen() {
            Visible = false;
            Visible = true;
        }

        public void RemoveLastPoints() {
            // Last added point is the previously drawn "end" point
            // Remove this here in case the un-finished cycle has been
            // saved/loaded from file.
            if (_lines[0].Points.Count <= 1) {
                return;
            }

            for (int i = 0; i < _initialCurves; i++) {
                (_lines[i].Points as IPointListEdit)?.RemoveAt(_lines[i].Points.Count - 1);
            }
        }

        /// <summary>
        /// Values map to curves 0, 1, 2 and so on, and the call can advance _maxXValue.
        /// </summary>
        public void AddPoint(double xValue, params double[] values) {
            AddPoint(xValue, DefaultOffset, values);
        }

        public void AddPoint(double xValue, bool drawStraight, params double[] values) {
            if (drawStraight) {
                FixDemoDraw(xValue, values);
            }

            AddPoint(xValue, DefaultOffset, values);
        }

        /// <summary>
        /// If any value differs from the last stored one by more than 0.001, a point at the same X
        /// with the previous values is first added to curves from index 2 onward, so those curves
        /// step vertically instead of slanting. With 5 values, curves 2 to 4 get their old values
        /// again. Curves 0 and 1 get no extra point.
        /// </summary>
        private void FixDemoDraw(double xValue, double[] values) {
            if (values.Take(values.Length).Where((v, i) => Math.Abs(v - _lastPoints[i]) > 0.001).Any()) {
                AddPoint(xValue, 2, _lastPoints.Skip(2).Take(values.Length -2).ToArray());
            }
            Array.Copy(values, 0, _lastPoints, 0, values.Length);
        }

        private void AddPoint(double xValue, int offset, params double[] values) {
            if (offset == DefaultOffset && xValue > _maxXValue) {
                _maxXValue = xValue;
            }

            // Requires offset + values.Length <= _lines.Count. Each value goes both to the line
            // and to the curve object, whose max and average values drive scaling.
            for (int i = 0; i < values.Length; i++) {
                int idx = i + offset;
                _lines[idx].AddPoint(xValue, values[i]);
                _curves[idx].AddValue(values[i]);
            }
        }

        public void ClearAllLines() {
            // Also zeroes _lastPoints, so the next straight-line sample is compared against zeros.
            // The curve statistics are reset only in ResetAll.
            Array.Clear(_lastPoints, 0, _lastPoints.Length);
            foreach (LineItem e in _lines) {
                e.Clear();
            }
        }

        public void ResetAll() {
            ClearAllLines();
            _maxXValue = 0;

            // Each axis goes back to 0 and one step, or to its linked axis's current maximum.
            // Curves are processed in index order, so a link to a lower index sees the value that
            // was already reset.
            for (int i = 0; i < _lines.Count; i++) {
                Axis axis = GetAxis(i);
                JalmetecZedGraphCurve curve = _curves[i];

                ResetScale(axis, curve);
                curve.ResetValues();
            }

            if (_previousCycleText != null) {
                GraphPane.GraphObjList.Remove(_previousCycleText);
                _previousCycleText = null;
            }

            ResetZoom();

            // The X axis restarts at 0 with a width of one step. AxisChange recalculates the
            // layout, and Invalidate with Update repaints at once.
            GraphPane.XAxis.Scale.Min = DefaultOffset;
            GraphPane.XAxis.Scale.Max = _xAxisStepSize;

            AxisChange();
            Invalidate();
            Update();
        }

        private void ResetScale(Axis axis, JalmetecZedGraphCurve curve) {
		    if (curve.LinkScaleWithCurve < 0) {
		        ResetScaleByValue(axis, curve);
		    }
		    else {
		        ResetScaleFromLink(axis, curve);
		    }
        }

        private static void ResetScaleByValue(Axis axis, JalmetecZedGraphCurve curve) {
            axis.Scale.Min = DefaultOffset;
            axis.Scale.Max = curve.StepSize;
        }

        private void ResetScaleFromLink(Axis axis, JalmetecZedGraphCurve curve) {
            Axis link = GetAxis(curve.LinkScaleWithCurve);
            axis.Scale.Min = DefaultOffset;
            axis.Scale.Max = GetMaxScale(link);
        }

        public void ChangeVisibility(string title, bool visible) {
            int idx = GetAxisIndex(title);
            // Only indices above 0 are toggled, so neither the primary curve nor an unmatched
            // title (-1) is ever changed.
            if (idx > 0) {
                SetVisibilityOnCurve(idx, visible);
            }
        }

        /// <summary>
        /// Returns the first curve with a displayed axis whose YAxisName equals the title, using a
        /// case-sensitive ordinal comparison, or -1 if none matches.
        /// </summary>
        public int GetAxisIndex(string title) {
	        for (int i = 0; i < _curves.Count; i++) {
	            JalmetecZedGraphCurve c = _curves[i];
	            if (c.DisplayAxis && IsCurve(title, c)) {
	                return i;
	            }
	        }

            return -1;
        }

	    private static bool IsCurve(string title, JalmetecZedGraphCurve curve) {
	        return title.Equals(curve.YAxisName);
	    }

	    private void SetVisibilityOnCurve(int idx, bool visible) {
            Axis axis = GetAxis(idx);
            LineItem line = _lines[idx];

            // The chained assignment sets the line, its legend label and its axis together. Lines
            // of curves linked to it follow, but their own axes keep their visibility.
            line.Label.IsVisible = axis.IsVisible = line.IsVisible = visible;
            GetLinkedChannels(idx).ForEach(l => {
                _lines[l.CurveIndex].IsVisible = _lines[l.CurveIndex].Label.IsVisible = visible;
            });
        }
    }
}

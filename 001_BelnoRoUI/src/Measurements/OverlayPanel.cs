/*
 * Shows a bordered overlay on a parent control, with a header, a public inner content panel and
 * cancel, accept and decline buttons. ShowPanel adds it to the parent. OrderAllPanelsAndActivate
 * then stacks every overlay of that parent by ZIndexOrder and leaves only the frontmost one
 * usable. Once the control is created, it hooks the parent's Resize and VisibleChanged events to
 * keep itself 75% of the parent's width and centered. A button click sets PanelResult, which
 * notifies subclasses and subscribers and then closes the panel. IsShown and IsClosed are only
 * ever set to true, so an instance can be shown and closed once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelnoRo.UI.Measurements.Designers;

namespace BelnoRo.UI.Measurements
{
    [Designer(typeof(OverlayPanelControlDesigner))]
    public partial class OverlayPanel : UserControl
    {
        /// <summary>
        /// Holds the default PanelResult until a button sets it.
        /// </summary>
        private PanelResult _panelResult;
        /// <summary>
        /// Callbacks passed to ShowPanel are added here and are not removed by Close.
        /// </summary>
        public event Action<object, PanelResult> PanelResultReceived;

        public event EventHandler PanelShown, PanelClosed;

        public OverlayPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Meldt in ontwerpmodus de publieke controls van het paneel
        /// als overgeërfd aan bij de designer
        /// </summary>
        /// <param name="e">Eventarguments</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs only when the control is sited in design mode.
            if(  this.Site == null ||
                !this.Site.DesignMode) return;

            var thisType = GetType();
            var controlType = typeof (Control);
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            // Each public field of a Control type, such as innerPanel, is marked Inherited and
            // added to the design container, so the designer shows it as an inherited child.
            foreach (var f in thisType.GetFields(flags))
            {
                if (!f.IsPublic && !f.IsFamily) continue;

                if (!f.FieldType.IsSubclassOf(controlType)) continue;

                var control = (Control)f.GetValue(this);
                if (control == null) continue;

                var inherit = new InheritanceAttribute(InheritanceLevel.Inherited);
                TypeDescriptor.AddAttributes(control, new Attribute[] { inherit });
                if( Site != null &&
                    Site.Container != null)
                    Site.Container.Add(control);
            }
        }

        /// <summary>
        /// toont het paneel op de ouder
        /// </summary>
        /// <param name="parent">De ouder</param>
        public void ShowPanel(Control parent)
        {
            ShowPanel(parent, null);
        }

        /// <summary>
        /// toont het paneel op de ouder
        /// </summary>
        /// <param name="parent">De ouder</param>
        /// <param name="callback">Een callback die wordt aangeroepen wanneer er een panelresult wordt geretourneerd</param>
        public void ShowPanel(Control parent, Action<object, PanelResult> callback)
        {
            // A second call is ignored, and its callback is not subscribed.
            if (IsShown) return;

            IsShown = true;
            // PanelShown fires before the panel is added to the parent.
            PanelShown?.Invoke(this, EventArgs.Empty);
            parent.Controls.Add(this);
            // The panel is added first so that it takes part in the ordering.
            OrderAllPanelsAndActivate(parent);

            if( callback != null)
                PanelResultReceived += callback;
        }

        /// <summary>
        /// Wordt aangeroepen wanneer het paneel is gecreëerd
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Hook needs Parent, which is set here because ShowPanel adds the panel to its parent.
            Hook();
            ParentOnResize(Parent, EventArgs.Empty);
            Invalidate();
        }

        private void ParentOnResize(object sender, EventArgs eventArgs)
        {
            // Kan weleens null zijn
            try
            {
                if( Parent == null) return;

                // Example: a parent 800 wide gives Width 600 and X 100. The vertical position uses
                // the panel's own unchanged Height.
                Width = (int)(Parent.Width * 0.75);
                Location = new Point((Parent.Width - Width) / 2, (Parent.Height - Height) / 2);
            }
            catch(NullReferenceException)
            {
            }
        }

        private void Hook()
        {
            // Without a parent no handlers are attached, and the panel will not follow resizes.
            if (Parent == null) return;

            Parent.Resize += ParentOnResize;
            Parent.VisibleChanged += ParentVisibleChanged;
        }

        private void ParentVisibleChanged(object sender, EventArgs args)
        {
            // Re-centers only when the parent becomes visible, not when it is hidden.
            if (Parent == null || !Parent.Visible) return;
            ParentOnResize(sender, args);
        }

        /// <summary>
        /// Re-lays out every overlay of the parent in ZIndexOrder, without changing the stacking or
        /// which overlay is enabled.
        /// </summary>
        internal static void ParentOpened(Control parent)
        {
            parent.Controls.Cast<Control>()
                  .Select(c => c as OverlayPanel)
                  .Where(p => p != null)
                  .OrderBy(p => p.ZIndexOrder)
                  .ToList()
                  .ForEach(p => p.ParentOnResize(parent, EventArgs.Empty));
        }

        internal static void OrderAllPanelsAndActivate(Control parent)
        {
            var list = parent.Controls.Cast<Control>()
                             .Select(c => c as OverlayPanel)
                             .Where(p => p != null)
                             .OrderBy(p => p.ZIndexOrder)
                             .ToList();
            // Bringing each panel to the front in ascending order leaves the highest ZIndexOrder
            // frontmost. Because OrderBy is stable, equal values keep their order in the Controls
            // collection.
            list.ForEach(p => p.BringToFront());
            var last = list.LastOrDefault();
            // Only the direct children of each panel are toggled, which here is tableLayout. The
            // Enabled flags the buttons hold themselves are kept.
            foreach (var p in list)
                p.Controls.Cast<Control>().ToList().ForEach(c => c.Enabled = p == last);
            
        }

        /// <summary>
        /// Sluit het paneel
        /// </summary>
        public virtual void Close()
        {
            // Repeated calls, or a call before ShowPanel, do nothing.
            if (!IsShown || IsClosed) return;

            IsClosed = true;
            // Parent is captured because removal clears it. UnHook must run first, since it reads
            // Parent.
            var parent = Parent;
            UnHook();
            parent?.Controls.Remove(this);
            if (parent != null)
                OrderAllPanelsAndActivate(parent);
            // The OnClosed hook runs before the PanelClosed event.
            OnClosed();
            PanelClosed?.Invoke(this, EventArgs.Empty);
        }

        private void UnHook()
        {
            if (Parent == null) return;

            Parent.Resize -= ParentOnResize;
            Parent.VisibleChanged -= ParentVisibleChanged;
        }

        protected virtual void OnClosed() { }

        /// <summary>
        /// Geeft aan wat het resultaat van deze overlay is
        /// </summary>
        public PanelResult PanelResult
        {
            get
            {
                return _panelResult;
            }
            private set
            {
                // The order is: store the result, then the subclass hook, then subscribers, then
                // Close. Subscribers are still notified if the panel is already closed.
                _panelResult = value;
                OnPanelResultReceived(value);
                PanelResultReceived?.Invoke(this, value);
                Close();
            }
        }

        protected virtual void OnPanelResultReceived(PanelResult result) { }

        [Category("Apperance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual Panel InnerPanel => innerPanel;

        [DefaultValue("Header")]
        [DisplayName("Title")]
        [Browsable(true)]
        public string Title
        {
            get
            {
                return lbHeader.Text;
            }
            set
            {
                lbHeader.Text = value;
            }
        }

        public Color HeaderForeColor
        {
            get { return lbHeader.ForeColor; }
            set { lbHeader.ForeColor = value; }
        }

        public Color HeaderBackColor
        {
            get { return lbHeader.BackColor; }
            set { lbHeader.BackColor = value; }
        }

        #region Buttons
        public string CancelText
        {
            get { return btCancel.Text; }
            set { btCancel.Text = value; }
        }

        /// <summary>
        /// As with any WinForms Visible getter, this reads false while the overlay itself is not
        /// visible, even after it is set to true.
        /// </summary>
        public bool CancelVisisble
        {
            get { return btCancel.Visible; }
            set { btCancel.Visible = value; }
        }

        public bool CancelEnabled
        {
            get { return btCancel.Enabled; }
            set { btCancel.Enabled = value; }
        }

        public string AcceptText
        {
            get { return btAccept.Text; }
            set { btAccept.Text = value; }
        }

        public bool AcceptVisisble
        {
            get { return btAccept.Visible; }
            set { btAccept.Visible = value; }
        }

        public bool AcceptEnabled
        {
            get { return btAccept.Enabled; }
            set { btAccept.Enabled = value; }
        }

        public string DeclineText
        {
            get { return btDecline.Text; }
            set { btDecline.Text = value; }
        }

        public bool DeclineVisisble
        {
            get { return btDecline.Visible; }
            set { btDecline.Visible = value; }
        }

        public bool DeclineEnabled
        {
            get { return btDecline.Enabled; }
            set { btDecline.Enabled = value; }
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            // The sender is compared by reference to map each button to its result.
            if(sender == btCancel)
            {
                PanelResult = PanelResult.Cancel;
            }
            else if(sender == btAccept)
            {
                PanelResult = PanelResult.Accept;
            }
            else if(sender == btDecline)
            {
                PanelResult = PanelResult.Decline;
            }
        }
        #endregion

        public bool IsShown { get; private set; }

        public bool IsClosed { get; private set; }

        public bool ShowCloseButton
        {
            get { return lbHeader.ShowCloseButton; }
            set
            {
                // Each true adds another handler. Close ignores repeated calls.
                if(value)
                    lbHeader.CloseButtonClicked += LbHeaderOnCloseButtonClicked;
                else
                    lbHeader.CloseButtonClicked -= LbHeaderOnCloseButtonClicked;

                lbHeader.ShowCloseButton = value;
            }
        }

        private void LbHeaderOnCloseButtonClicked(object sender, EventArgs eventArgs)
        {
            Close();
        }

        /// <summary>
        /// Overlays with a higher value are stacked in front and are the ones enabled.
        /// </summary>
        internal virtual int ZIndexOrder => 0;
    }
}

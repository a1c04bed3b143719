using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using TorveNor.Design.Properties;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    /// <summary>
    /// Specifies a sector of the pie chart. 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Extensive DataVisualization project includes many cross-references.")]
    [TemplatePart(Name = SliceElementName, Type = typeof(PieSlice))]
    [TemplatePart(Name = SliceOverlayElementName, Type = typeof(PieSlice))]
    [TemplateVisualState(Name = StateCommonMouseOver, GroupName = GroupCommonStates)]
    [TemplateVisualState(Name = StateCommonNormal, GroupName = GroupCommonStates)]
    public class PieSector : Control
    {
        /// <summary>
        /// Identifies the <see cref="Label"/> dependency property.
        /// </summary>
        public static DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(PieSector), null);

        /// <summary>
        /// Identifies the <see cref="ValueStringFormatProperty"/> dependency property.
        /// </summary>
        public static DependencyProperty ValueStringFormatProperty = DependencyProperty.Register(
            "ValueStringFormat", typeof(string), typeof(PieSector), new PropertyMetadata("#0.##%"));

        /// <summary>
        /// A true/false state indicating if this data point's sector must be
        /// exploded or not.
        /// </summary>
        private static readonly DependencyProperty IsExplodedProperty = DependencyProperty.Register(
            "IsExploded", typeof(bool), typeof(PieSector), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="Legend"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty LegendProperty = DependencyProperty.Register(
            "Legend", typeof(string), typeof(PieSector), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="Comment"/> dependency property.
        /// </summary>
        public static DependencyProperty CommentProperty = DependencyProperty.Register(
            "Comment", typeof(string), typeof(PieSector), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register(
        "Color", typeof(Utilities.DesignerColor), typeof(PieSector),
        new PropertyMetadata(Utilities.DesignerColorUtilities.ConvertToDesignerColor(System.Windows.Media.Colors.Blue)));

        /// <summary>
        /// Slice element name constant.
        /// </summary>
        private const string SliceElementName = "PART_Slice";

        /// <summary>
        /// Slice overlay element name constant.
        /// </summary>
        private const string SliceOverlayElementName = "PART_SliceOverlay";

        /// <summary>
        /// Common States group constant.
        /// </summary>
        internal const string GroupCommonStates = "CommonStates";

        /// <summary>
        /// Normal state constant.
        /// </summary>
        internal const string StateCommonNormal = "Normal";

        /// <summary>
        /// MouseOver state constant.
        /// </summary>
        internal const string StateCommonMouseOver = "MouseOver";

        private PieSlice slice;

        private PieSlice sliceOverlay;

        private AggregatedDataItem dataItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="PieSector"/> class.
        /// </summary>
        public PieSector()
        {         
            // The template resolves by theme key, so PART_Slice and PART_SliceOverlay must be
            // present in that style.
            ThemeManager.SetStyleKey(this, "ChartsPrimitives.PieSector");
        }

        /// <summary>
        /// Overriden OnApplyTemplate method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The direct cast throws when PART_Slice is some type other than PieSlice; a missing
            // part gives null.
            this.slice = (PieSlice)GetTemplateChild(SliceElementName);            
            // Only the overlay receives mouse input, so handlers are moved from the old overlay to
            // the new one on each template apply.
            if (this.sliceOverlay != null)
            {
                this.sliceOverlay.MouseEnter -= this.OnMouseEnter;
                this.sliceOverlay.MouseLeave -= this.OnMouseLeave;
                this.sliceOverlay.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            }

            this.sliceOverlay = (PieSlice)GetTemplateChild(SliceOverlayElementName);
            if (this.sliceOverlay != null)
            {
                this.sliceOverlay.MouseEnter += this.OnMouseEnter;
                this.sliceOverlay.MouseLeave += this.OnMouseLeave;
                this.sliceOverlay.MouseLeftButtonUp += OnMouseLeftButtonUp;
            }

            // Replays any Render call that arrived before the template existed, using the stored
            // plot size.
            Render(plotAreaWidth, plotAreaHeight);
        }

        /// <summary>
        /// Gets or sets the data point the pie sector represents.
        /// </summary>
        public AggregatedDataItem DataItem
        {
            get
            {
                return dataItem;
            }
            set
            {
                dataItem = value;
                // Unlike Counter.DataItem, there is no null check here, so assigning null throws.
                Label = value.Label;
            }
        }

        /// <summary>
        /// Gets or sets the label for the pie sector
        /// </summary>
        public string Label
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            get { return (string)GetValue(LabelProperty); }
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value string format.
        /// </summary>
        public string ValueStringFormat
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            get { return (string)GetValue(ValueStringFormatProperty); }
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            set { SetValue(ValueStringFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets a chart that owns series.
        /// </summary>
        public PieChart Owner { get; set; }

        /// <summary>
        /// Gets ratio of data point.
        /// </summary>
        internal double Ratio { get; set; }

        /// <summary>
        /// Gets offset ratio of data point.
        /// </summary>
        internal double OffsetRatio { get; set; }

        /// <summary>
        /// Gets the formatted value of the data point.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                // Ratio is a fraction of the whole, and the default "#0.##%" multiplies it by 100.
                // Example: 0.256 becomes "25.6%".
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Ratio.ToString(ValueStringFormat, System.Globalization.CultureInfo.CurrentUICulture));
            }
        }

        /// <summary>
        /// Gets a value indicating whether
        /// the pie sector must be exploded.
        /// </summary>
        public bool IsExploded
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            get { return (bool)GetValue(IsExplodedProperty); }
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            set { SetValue(IsExplodedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the legend for the pie sector.
        /// </summary>
        public string Legend
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            get { return (string)GetValue(LegendProperty); }
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
            set { SetValue(LegendProperty, value); }
        }

        /// <summary>
        /// Gets or sets comment for the pie sector.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only code generated by CLR compiler.")]
        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        private bool isHovered;

        /// <summary>
        /// Gets a value indicating whether the style is in the 
        /// MouseOver common state.
        /// </summary>
        protected bool IsHovered
        {
            get { return this.isHovered; }
            private set
            {
                bool oldValue = this.isHovered;
                this.isHovered = value;
                if (oldValue != this.isHovered)
                {
                    this.OnIsHoveredPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Called when we should change the visual state because the 
        /// IsHovered property changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnIsHoveredPropertyChanged(bool oldValue, bool newValue)
        {
            VisualStateManager.GoToState(this, newValue ? StateCommonMouseOver : StateCommonNormal, true);
        }

        private GlobalPoint mousePoint;
        private void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (Owner != null)
            {
                // Stores the click point so that ShowMenu can anchor the context menu at the spot
                // where the user clicked.
                this.mousePoint = new GlobalPoint(e);
                // Marking the event handled stops the click from also reaching the chart behind
                // the sector.
                Owner.HandleSelection(this, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles MouseEnter event.
        /// </summary>
        /// <param name="sender">
        /// Event sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.IsHovered = true;
        }

        /// <summary>
        /// Handles MouseLeave event.
        /// </summary>
        /// <param name="sender">
        /// Event sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.IsHovered = false;
        }


        /// <summary>
        /// Expects a prior click to have set mousePoint; before any click, the menu sticks to a
        /// default GlobalPoint.
        /// </summary>
        internal void ShowMenu(ContextMenuView menuView) {

            menuView.StickTo = this.mousePoint;

            menuView.Show();
        }

        /// <summary>
        /// Gets or sets the color of the pie sector.
        /// </summary>
        public Utilities.DesignerColor Color
        {
            get
            {
                return (Utilities.DesignerColor)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }


        private double plotAreaWidth;
        private double plotAreaHeight;


        internal void Render(double plotAreaWidth, double plotAreaHeight)
        {
            // With no template yet, only the size is stored; OnApplyTemplate replays it later.
            if (this.slice == null)
            {
                this.plotAreaWidth = plotAreaWidth;
                this.plotAreaHeight = plotAreaHeight;
                return;
            }

            this.slice.Render(this, plotAreaWidth, plotAreaHeight);
            // Draws the overlay with the same geometry as the slice, so the hit area matches the
            // visible sector.
            this.sliceOverlay.Render(this, plotAreaWidth, plotAreaHeight);
        }

        internal Point GetLabelLocation(double pointRadiusOffset)
        {
            // Returns (0,0) before the template exists.
            return this.slice == null ? new Point() : this.slice.GetLabelPosition(pointRadiusOffset);
        }
    }
}

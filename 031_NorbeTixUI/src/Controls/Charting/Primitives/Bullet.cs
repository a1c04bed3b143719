/*
 * Draws a bullet chart: a horizontal bar for Value over three bands for bad, acceptable and good
 * results, with a marker at TargetValue and a row of numeric labels. Most value properties, and
 * every size change, call DrawBullet. DrawBullet does nothing until OnApplyTemplate has found the
 * template parts. After that it sizes the bar and marker and picks visual states, lays out the
 * bands, then rebuilds the labels, in that order, because the last two steps read the container
 * width that the first one sets. BulletType decides whether higher or lower values are better, and
 * the OverlayElement border drives hover states and clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorveNor.Design.Report;
using NorbeTix.UI.Themes;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
    public class Bullet:Control
    {
        #region Constructor and Constants
        /// <summary>
        /// The drawing methods use all eight parts named here without null checks, so the template
        /// is expected to supply each of them.
        /// </summary>
        const string BorderElementName = "PART_Indicator";
        const string TargetElementName = "PART_Target";
        const string ContainerElementName = "PART_Container";
        const string BadRangeElementName = "PART_BadRange";
        const string GoodRangeElementName = "PART_GoodRange";
        const string OKRangeElementName = "PART_OKRange";
        const string LabelLegendElementName = "PART_LabelLegend";
        const string RulerElementName = "PART_Ruler";

        Border indicator;
        Rectangle target;
        Canvas container;
        Border badRange;
        Border goodRange;
        Border okRange;
        Label labelLegend;
        Canvas ruler;
        /// <summary>
        /// Found by the literal name OverlayElement rather than a constant; it carries the hover
        /// and click handlers and anchors ShowMenu.
        /// </summary>
        protected Border overlay;
        /// <summary>
        /// Set at the end of OnApplyTemplate; while it is false DrawBullet returns at once, since
        /// property callbacks can fire before the parts exist.
        /// </summary>
        bool templateApplied = false;


        AggregatedDataItem dataItem;

        public Bullet()
        {
            ThemeManager.SetStyleKey(this, "ChartPrimitives.Bullet");
            Loaded += new RoutedEventHandler(Control_Loaded);

        }
        #endregion


        #region Dependency Properties
        /// <summary>
        /// Legend, IsRulerShown, IsRulerDetached and BulletHeight have no change callback, so a new
        /// value shows only at the next redraw.
        /// </summary>
        public static DependencyProperty LegendProperty = DependencyProperty.Register("Legend",
              typeof(string), typeof(Bullet), new PropertyMetadata("Default"));

        public string Legend
        {
            get { return (string)GetValue(LegendProperty); }
            set { SetValue(LegendProperty, value); }
        }


        public static DependencyProperty IsRulerShownProperty = DependencyProperty.Register("IsRulerShown",
              typeof(bool), typeof(Bullet), new PropertyMetadata(true));

        public bool IsRulerShown
        {
            get { return (bool)GetValue(IsRulerShownProperty); }
            set { SetValue(IsRulerShownProperty, value); }
        }

        public static DependencyProperty IsRulerDetachedProperty = DependencyProperty.Register("IsRulerDetached",
              typeof(bool), typeof(Bullet), new PropertyMetadata(false));

        public bool IsRulerDetached
        {
            get { return (bool)GetValue(IsRulerDetachedProperty); }
            set { SetValue(IsRulerDetachedProperty, value); }
        }

        /// <summary>
        /// PositiveMore and NegativeMore treat larger magnitudes as better, and the two Less kinds
        /// treat smaller magnitudes as better; the Positive or Negative prefix only picks the
        /// layout state.
        /// </summary>
        public static DependencyProperty BulletTypeProperty = DependencyProperty.Register("BulletType",
              typeof(BulletType), typeof(Bullet), new PropertyMetadata(BulletType.PositiveMore, OnValueUpdate));

        public BulletType BulletType
        {
            get { return (BulletType)GetValue(BulletTypeProperty); }
            set { SetValue(BulletTypeProperty, value); }
        }

        public static DependencyProperty RulerFormatProperty = DependencyProperty.Register("RulerFormat",
              typeof(BulletLabelFormat), typeof(Bullet), new PropertyMetadata(BulletLabelFormat.Number, OnValueUpdate));

        public BulletLabelFormat RulerFormat
        {
            get { return (BulletLabelFormat)GetValue(RulerFormatProperty); }
            set { SetValue(RulerFormatProperty, value); }
        }


        public static DependencyProperty BulletHeightProperty = DependencyProperty.Register("BulletHeight",
              typeof(double), typeof(Bullet), new PropertyMetadata(24.0));

        public double BulletHeight
        {
            get { return (double)GetValue(BulletHeightProperty); }
            set { SetValue(BulletHeightProperty, value); }
        }

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                  typeof(double), typeof(Bullet), new PropertyMetadata(0.0, OnValueUpdate));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Shared by the value, threshold, scale and format properties; it redraws the whole chart.
        /// </summary>
        public static void OnValueUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Bullet oDataLabel = d as Bullet;
            if (oDataLabel != null)
            {
                oDataLabel.DrawBullet();
            }
        }

        /// <summary>
        /// OKValue registers no callback, so changing it alone does not redraw; it is read at the
        /// next DrawBullet.
        /// </summary>
        public static DependencyProperty OKValueProperty = DependencyProperty.Register("OKValue",
              typeof(int), typeof(Bullet), new PropertyMetadata(0));

        public int OKValue
        {
            get { return (int)GetValue(OKValueProperty); }
            set
            {
                SetValue(OKValueProperty, value);
            }
        }

        public static DependencyProperty GoodValueProperty = DependencyProperty.Register("GoodValue",
         typeof(int), typeof(Bullet), new PropertyMetadata(0, OnValueUpdate));

        public int GoodValue
        {
            get { return (int)GetValue(GoodValueProperty); }
            set { SetValue(GoodValueProperty, value); }
        }

        public static DependencyProperty TargetValueProperty = DependencyProperty.Register("TargetValue",
              typeof(int), typeof(Bullet), new PropertyMetadata(0, OnValueUpdate));

        public int TargetValue
        {
            get { return (int)GetValue(TargetValueProperty); }
            set { SetValue(TargetValueProperty, value); }
        }

        public static DependencyProperty IsShowTargetValueProperty = DependencyProperty.Register("IsShowTargetValue",
                  typeof(bool), typeof(Bullet), new PropertyMetadata(true, IsShowTargetUpdate));

        public bool IsShowTarget
        {
            get { return (bool)GetValue(IsShowTargetValueProperty); }
            set { SetValue(IsShowTargetValueProperty, value); }
        }
        /// <summary>
        /// Only shows or collapses the marker without redrawing; before the template exists,
        /// OnApplyTemplate applies the same rule.
        /// </summary>
        public static void IsShowTargetUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Bullet oDataLabel = d as Bullet;
            if (oDataLabel != null && oDataLabel.target != null)
            {
                oDataLabel.target.Visibility = oDataLabel.IsShowTarget ? Visibility.Visible : Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Minimum and Maximum set the scale: every width is a distance divided by Maximum -
        /// Minimum and multiplied by the container width.
        /// </summary>
        public static DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
              typeof(int), typeof(Bullet), new PropertyMetadata(0, OnValueUpdate));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
                 typeof(int), typeof(Bullet), new PropertyMetadata(100, OnValueUpdate));

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Label spacing in value units from Minimum: with the defaults 0, 100 and 50 the labels
        /// read 0, 50 and 100.
        /// </summary>
        public static DependencyProperty AxisLabelStepProperty = DependencyProperty.Register("AxisLabelStep",
              typeof(int), typeof(Bullet), new PropertyMetadata(50, OnValueUpdate));

        public int AxisLabelStep
        {
            get { return (int)GetValue(AxisLabelStepProperty); }
            set { SetValue(AxisLabelStepProperty, value); }
        }

        public AggregatedDataItem DataItem
        {
            get { return dataItem; }
            set { dataItem = value; }
        }
        #endregion



        #region Rendering

        /// <summary>
        /// Runs only on the first Loaded because it unsubscribes itself. It then redraws on each
        /// size change, and setting DataContext lets source-less template bindings read this
        /// control.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(Control_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(Control_SizeChanged);
            DataContext = this;
            DrawBullet();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            indicator = GetTemplateChild(BorderElementName) as Border;
            target = GetTemplateChild(TargetElementName) as Rectangle;
            container = GetTemplateChild(ContainerElementName) as Canvas;
            badRange = GetTemplateChild(BadRangeElementName) as Border;
            goodRange = GetTemplateChild(GoodRangeElementName) as Border;
            okRange = GetTemplateChild(OKRangeElementName) as Border;
            labelLegend = GetTemplateChild(LabelLegendElementName) as Label;
            ruler = GetTemplateChild(RulerElementName) as Canvas;

            // Handlers come off the previous overlay first, so a reapplied template leaves none on
            // an element no longer shown.
            if (overlay != null)
            {
                overlay.MouseEnter -= this.OnMouseEnter;
                overlay.MouseLeave -= this.OnMouseLeave;
                overlay.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            }

            // Direct cast: a part of this name that is not a Border throws, while a missing part
            // leaves hover and click inactive.
            overlay = (Border)GetTemplateChild("OverlayElement");

            if (overlay != null)
            {
                overlay.MouseEnter += this.OnMouseEnter;
                overlay.MouseLeave += this.OnMouseLeave;
                overlay.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            }

            if (target != null)
            {
                target.Visibility = IsShowTarget ? Visibility.Visible : Visibility.Collapsed;
            }

            // Set only once all parts are fetched; nothing is drawn here, so the first drawing
            // comes from Loaded or a later change.
            templateApplied = true;
        }

        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Bullet oBullet = sender as Bullet;
            if (oBullet != null)
            {
                oBullet.DrawBullet();

            }
        }

        /// <summary>
        /// InitBullet must run first because it sets container.Width, which DrawRanges and
        /// DrawRuler use as their scale.
        /// </summary>
        public void DrawBullet()
        {
            if (!templateApplied) return;
            InitBullet();
            DrawRanges();
            DrawRuler();
        }

        private void InitBullet()
        {
            int oawValue = Maximum - Minimum;
            // The bar is half the bullet height and starts a quarter down, so the default 24 gives
            // 12 tall at top 6.
            indicator.Height = BulletHeight / 2;
            indicator.SetValue(Canvas.TopProperty, BulletHeight / 4);
            // Leaves room for the legend and a 15-pixel gap: ActualWidth 300 with a legend 85 wide
            // gives 200.
            container.Width = ActualWidth - labelLegend.ActualWidth - 15;
            // The width scales by the span Maximum - Minimum and, for a Minimum of 0 or more, uses
            // the offset from Minimum. With a span of 100, Value 40 and a container 200 wide, the bar
            // is 80 wide. A span of zero gives a width of 0 instead of dividing by zero.
            indicator.Width = oawValue == 0 ? 0 : Math.Abs(Value - Math.Max(0, Minimum)) * container.Width / oawValue;

            // Same formula as the bar width: TargetValue 75 on a span of 100 and width 200 sits at
            // 150.
            double oMarginTarget = oawValue == 0 ? 0 : Math.Abs(TargetValue - Math.Max(0, Minimum)) * container.Width / oawValue;

            target.SetValue(Canvas.LeftProperty, oMarginTarget);

            // Both Negative kinds (NegativeLess and NegativeMore) use the Negative layout
            // state. The threshold comparisons below pair the kinds differently.
            if (BulletType == BulletType.NegativeLess || BulletType == BulletType.NegativeMore)
            {
                VisualStateManager.GoToState(this, "Negative", false);
            }
            else
                VisualStateManager.GoToState(this, "Positive", false);


            // Thresholds compare magnitudes, so the signs of Value, OKValue and GoodValue are
            // ignored.
            switch (BulletType)
            {
                case BulletType.PositiveMore:
                case BulletType.NegativeMore:

                    // Higher is better: OKValue 30 and GoodValue 70 give ValueBad for 20, ValueOK
                    // for 50 and ValueGood for 70.
                    if (Math.Abs(Value) < Math.Abs(OKValue))
                    {
                        VisualStateManager.GoToState(this, "ValueBad", false);
                    }
                    else if (Math.Abs(Value) < Math.Abs(GoodValue))
                    {
                        VisualStateManager.GoToState(this, "ValueOK", false);
                    }
                    else if (Math.Abs(Value) >= Math.Abs(GoodValue))
                    {
                        VisualStateManager.GoToState(this, "ValueGood", false);
                    }
                    break;
                case BulletType.NegativeLess:
                case BulletType.PositiveLess:
                    // Lower is better, so OKValue is the upper limit: OKValue 70 and GoodValue 30
                    // give ValueBad for 80, ValueOK for 50 and ValueGood for 30.
                    if (Math.Abs(Value) > Math.Abs(OKValue))
                    {
                        VisualStateManager.GoToState(this, "ValueBad", false);
                    }
                    else if (Math.Abs(Value) > Math.Abs(GoodValue))
                    {
                        VisualStateManager.GoToState(this, "ValueOK", false);
                    }
                    else if (Math.Abs(Value) <= Math.Abs(GoodValue))
                    {
                        VisualStateManager.GoToState(this, "ValueGood", false);
                    }
                    break;
            }

        }


        private void DrawRuler()
        {

            double oAxisValue = Minimum;
            double oawValue = Maximum - Minimum;

            ruler.Children.Clear();
            if (IsRulerShown)
            {
                // The detached ruler gets a gray baseline as wide as the ruler's ActualWidth from
                // the last layout pass, plus a 10-pixel margin.
                if (IsRulerDetached)
                {
                    System.Windows.Shapes.Line oLine = new System.Windows.Shapes.Line();
                    oLine.X1 = 0;
                    oLine.Y1 = 0;
                    oLine.Y2 = 0;
                    oLine.Stroke = new SolidColorBrush(Colors.Gray);
                    oLine.StrokeThickness = 1;
                    oLine.X2 = ruler.ActualWidth;
                    ruler.Children.Add(oLine);
                    ruler.Margin = new Thickness(10);

                }
                else
                {
                    ruler.Margin = new Thickness(0);
                }

                // The division is in floating point, so the loop runs floor(span / step) + 1
                // times: span 100 with step 30 gives labels 0, 30, 60 and 90.
                for (int iLabel = 0; iLabel <= oawValue / AxisLabelStep; iLabel++)
                {
                    RulerLabel oRulerLabel = new RulerLabel { Value = oAxisValue, RulerFormat = this.RulerFormat };
                    ruler.Children.Add(oRulerLabel);
                    // Text width is estimated at 5 pixels per character, and half of it is
                    // subtracted to centre the label on its value.
                    double oTextCount = oRulerLabel.FormattedValue.Length * 5;
                    double oTextOffset = oTextCount / 2;
                    double oMargin;

                    if (!(Minimum < 0))
                    {
                        // Placed at the offset from Minimum: label 50 with Minimum 0, span 100,
                        // width 200 and text "50" gives 100 - 5 = 95.
                        oMargin = (oRulerLabel.Value - Minimum) * container.Width / oawValue - oTextOffset;
                    }
                    else
                    {
                        // For a negative Minimum the label is measured back from the right edge by
                        // its magnitude: with Minimum -100 and Maximum 0, label -100 lands at the
                        // left edge and label 0 at the right.
                        oMargin = container.Width - ((Math.Abs(oRulerLabel.Value) * container.Width / oawValue) + oTextOffset);
                    }
                    oRulerLabel.SetValue(Canvas.LeftProperty, (double)oMargin);
                    oAxisValue += AxisLabelStep;
                }

            }
        }

        /// <summary>
        /// Splits container.Width into three bands that always add up to the full width; the bad
        /// and good bands swap columns by direction, and the OK band keeps its template column.
        /// </summary>
        private void DrawRanges()
        {
            double oawValue = Maximum - Minimum;
            double oBadRangeWidth = 0;
            double oGoodRangeWidth = 0;
            switch (BulletType)
            {
                case BulletType.PositiveMore:
                case BulletType.NegativeMore:
                    badRange.SetValue(Grid.ColumnProperty, 0);
                    goodRange.SetValue(Grid.ColumnProperty, 2);
                    oBadRangeWidth = Math.Abs(OKValue - Math.Max(0, Minimum)) * container.Width / oawValue;
                    oGoodRangeWidth = Math.Abs(GoodValue - Math.Max(0, Minimum)) * container.Width / oawValue;

                    // Higher is better: the bad band runs up to OKValue, capped at the container.
                    // With width 200, span 100, OKValue 30 and GoodValue 70, it is 60.
                    badRange.Width = container.Width >= oBadRangeWidth ? oBadRangeWidth : container.Width;
                    // The OK band spans OKValue to GoodValue, 140 - 60 = 80 here, or 0 if
                    // GoodValue is not beyond OKValue; past the scale it takes what the bad band
                    // leaves.
                    okRange.Width = container.Width >= oGoodRangeWidth ? oGoodRangeWidth - oBadRangeWidth > 0 ? oGoodRangeWidth - oBadRangeWidth : 0 : container.Width - badRange.Width;
                    // The good band gets the remainder: 200 - 80 - 60 = 60 here, and 0 when
                    // GoodValue lies past the scale.
                    goodRange.Width = container.Width - okRange.Width - badRange.Width;
                    break;
                case BulletType.NegativeLess:
                case BulletType.PositiveLess:
                    badRange.SetValue(Grid.ColumnProperty, 2);
                    goodRange.SetValue(Grid.ColumnProperty, 0);
                    oBadRangeWidth = Math.Abs(OKValue - Math.Max(0, Minimum)) * container.Width / oawValue;
                    oGoodRangeWidth = Math.Abs(GoodValue - Math.Max(0, Minimum)) * container.Width / oawValue;

                    // Lower is better: the good band runs up to GoodValue, so GoodValue 30 on the
                    // same scale gives 60.
                    goodRange.Width = container.Width >= oGoodRangeWidth ? oGoodRangeWidth : container.Width;
                    // If OKValue is below GoodValue the acceptable band is clamped to 0.
                    okRange.Width = container.Width >= oBadRangeWidth ? oBadRangeWidth - oGoodRangeWidth > 0 ? oBadRangeWidth - oGoodRangeWidth : 0 : container.Width - goodRange.Width;
                    // With OKValue 70 the OK band is 140 - 60 = 80, and the bad band takes the
                    // remaining 60.
                    badRange.Width = container.Width - okRange.Width - goodRange.Width;
                    break;
            }
        }
        #endregion


        /// <summary>
        /// A single callback rather than an event, so assigning it replaces any earlier one. When
        /// it is set, a click on the overlay calls it and marks the click handled.
        /// </summary>
        public Action<Bullet> SelectionHandler;

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (SelectionHandler != null)
            {
                SelectionHandler(this);
                e.Handled = true;
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            IsHovered = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            IsHovered = false;
        }

        private bool isHovered;
        /// <summary>
        /// Changes the visual state only when the value actually flips, so repeated enter or leave
        /// events cause no extra transitions.
        /// </summary>
        private bool IsHovered
        {
            get
            {
                return this.isHovered;
            }

            set
            {
                var wasHovered = this.isHovered;
                this.isHovered = value;
                if (wasHovered != this.isHovered)
                {
                    this.OnIsHoveredPropertyChanged(wasHovered, value);
                }
            }
        }

        private void OnIsHoveredPropertyChanged(bool oldValue, bool newValue)
        {
            VisualStateManager.GoToState(this, newValue ? "MouseOver" : "Normal", true);
        }

        /// <summary>
        /// Opens the menu beside the overlay; if no overlay has been found, the call does nothing.
        /// </summary>
        internal void ShowMenu(ContextMenuView menuView)
        {
            if (overlay != null) menuView.ShowAtRight(overlay);
        }
    }
}

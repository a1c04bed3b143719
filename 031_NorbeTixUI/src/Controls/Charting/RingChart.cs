/*
 * Builds and lays out a ring chart from a single data series. BuildChartElements turns each data
 * item into a RingSector paired with a PieSectorValue label. Items with zero percent are folded
 * into one "Other" sector, and so are items outside the top N when that grouping is enabled.
 * UpdateParts chains the sectors around Center, starting at the top with each one beginning where
 * the previous one ended, and places each label at its sector's mid-angle. DrawChart puts sectors
 * into the workplace canvas and labels and comments into the outerplace canvas, which both come
 * from OnApplyTemplate.
 */
namespace NorbeTix.UI.Controls.Charting
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using TorveNor.Design.Report;
    using NorbeTix.UI.Controls.Charting.Primitives;
    using NorbeTix.UI.Themes;
    using NorbeTix.UI.Utilities;

	/// <summary>
	/// I'm a visual component which represents the data 
	/// as pie diagram. I'm descended from the <see cref="Chart"/> class, 
	/// so I made up of series. Currently I visualize only one series,
	/// only the first one.
	/// </summary>
	public class RingChart : SingleSeriesChart
	{
		/// <summary>
		/// Template part names looked up in OnApplyTemplate; the workplace receives sector shapes,
		/// the outerplace receives labels and comment blocks.
		/// </summary>
		private const string WorkplaceElementName = "PART_Workplace";
        private const string OuterplaceElementName = "PART_Outerplace";

        /// <summary>
        /// sectors and sectorValues run in parallel: sectorValues[i] is the label for Sectors[i],
        /// and BuildChartElements clears and refills both together.
        /// </summary>
        private ObservableCollection<RingSector> sectors;
        private List<PieSectorValue> sectorValues;

        private Canvas workplace;
        private Canvas outerplace;

		/// <summary>
		/// Initializes a new instance of the <see cref="RingChart"/> class.
		/// </summary>
		public RingChart()
		{
			this.chartInfo = ChartInfo.BuildChartInfo(ChartType.Pies);

            this.sectors = new ObservableCollection<RingSector>();
            this.sectorValues = new List<PieSectorValue>();

            ThemeManager.SetStyleKey(this, "Charts.RingChart");

            // Center and Radius need the control's actual size, so they are first measured when
            // the control has loaded.
            this.Loaded += this.OnPieChartLoaded;
		}

        void OnPieChartLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so this first measure runs once; later resizes are tracked through
            // SizeChanged, which is attached only after this point.
            this.Loaded -= this.OnPieChartLoaded;

            this.Center = this.CenterOf().SourcePoint;
            // Half the shorter side, so the ring fits inside the control; a 300 by 200 control
            // gives a radius of 100.
            this.Radius = (Math.Min(this.ActualWidth, this.ActualHeight) / 2);
            this.SizeChanged += this.OnPieChartSizeChanged;
        }

        void OnPieChartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Center = this.CenterOf().SourcePoint;
            this.Radius = (Math.Min(this.ActualWidth, this.ActualHeight) / 2);
        }

        /// <summary>
        /// Gets the chart sectors.
        /// </summary>
        /// <value>The chart sectors.</value>
        public ObservableCollection<RingSector> Sectors
        {
            get { return this.sectors; }
            // The collection reference is fixed; only its contents change, which keeps it aligned
            // with sectorValues.
            set { throw new NotSupportedException("Changing the Sectors property is not supported."); }
        }

        /// <summary>
        /// Identifies the IsValueOut dependency property
        /// </summary>
        private static readonly DependencyProperty IsValueOutProperty = DependencyProperty.Register(
            "IsValueOut", typeof(bool), typeof(RingChart), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether label should be out the ring.
        /// </summary>
        /// <value><c>true</c> if out the ring; otherwise, <c>false</c>.</value>
        public bool IsValueOut
        {
            get { return (bool)this.GetValue(IsValueOutProperty); }
            set { this.SetValue(IsValueOutProperty, value); }
        }

        //The size of a pie chart
        /// <summary>
        /// The radius dependency property.
        /// </summary>
        private static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius", typeof(double), typeof(RingChart),
            new PropertyMetadata(1.0, OnGeometryUpdate));

        /// <summary>
        /// Gets or sets the radius value.
        /// </summary>
        /// <value>The radius.</value>
        public double Radius
        {
            get { return (double)this.GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }

        //Center point of a pie
        /// <summary>
        /// The center point dependency property.
        /// </summary>
        private static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center", typeof(Point), typeof(RingChart),
            new PropertyMetadata(new Point(1.0, 1.0), OnGeometryUpdate));

        /// <summary>
        /// Gets or sets the center point.
        /// </summary>
        /// <value>The center.</value>
        public Point Center
        {
            get { return (Point)this.GetValue(CenterProperty); }
            set { this.SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Called when PieSectors' geometry is updated.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnGeometryUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shared change callback for Radius and Center; it recomputes sector corners and label
            // positions but does not redraw the canvases.
            var chart = d as RingChart;
            if (d != null)
            {
                chart.UpdateParts();
            }
        }

		/// <summary>
		/// Applies the template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

            // Both template parts are cast to Canvas, so the template must supply them with those
            // names and that type.
            this.workplace = (Canvas)this.GetTemplateChild(WorkplaceElementName);
            this.outerplace = (Canvas)this.GetTemplateChild(OuterplaceElementName);

            // Geometry comes first because DrawChart reads the corners that UpdateParts sets.
            this.UpdateParts();
			this.DrawChart();
		}

		/// <summary>
		/// Called when ChartInfoProperty changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnChartInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only label text and visibility change here, not geometry; a label type matching none
			// of the branches leaves the label collapsed.
			if (e.PropertyName == "ChartLabelType")
            {
                for (int i = 0; i < this.Sectors.Count; i++)
                {
                    this.sectorValues[i].Visibility = Visibility.Collapsed;
                    if (this.chartInfo.ChartLabelType == ChartLabelType.Name)
                    {
                        this.sectorValues[i].Label = this.Sectors[i].Label;
                        this.sectorValues[i].Visibility = Visibility.Visible;
                    }
                    else if (this.chartInfo.ChartLabelType == ChartLabelType.Value)
                    {
                        this.sectorValues[i].Label = this.Sectors[i].FormattedValue;
                        this.sectorValues[i].Visibility = Visibility.Visible;
                    }
                    else if (this.chartInfo.ChartLabelType == ChartLabelType.NameAndValue)
                    {
                        this.sectorValues[i].Label = string.Format("{0} {1}", this.Sectors[i].Label, this.Sectors[i].FormattedValue);
                        this.sectorValues[i].Visibility = Visibility.Visible;
                    }
                } 
            }
            else if (e.PropertyName == "PieLabelPosition")
            {
                // Every label binds IsOutsideTheSector to IsValueOut, so setting it here moves all
                // labels at once.
                this.IsValueOut = this.chartInfo != null && this.chartInfo.PieLabelPosition == PieLabelPosition.Outside;
            }
        }

        protected override void AfterSettingChartInfo()
        {
            base.AfterSettingChartInfo();
            // Syncs IsValueOut with a newly assigned ChartInfo, because OnChartInfoPropertyChanged
            // only reacts to later property edits.
            this.IsValueOut = this.chartInfo != null && this.chartInfo.PieLabelPosition == PieLabelPosition.Outside;
        }

        public override void BuildChartElements()
        {
            this.Host.ResetColors();
            this.Sectors.Clear();
            this.sectorValues.Clear();

            // If the total is zero, every sector gets an ActualValue of 0 rather than a division
            // by zero.
            double total = this.DataSource.Sum(i => Convert.ToDouble(i.Value));
            double otherSum = 0;
            var usingPercents = Math.Abs(total - 0.0) > double.Epsilon;

            Dictionary<string, AggregatedDataItem> nMaxMap = null;
            // Grouping applies only when there are more items than the kept count; nMaxMap then
            // holds the labels of the items that keep their own sectors.
            if (this.ChartInfo.PutAnyGroupOverXIntoOtherCategory && this.ChartInfo.GroupsOverXCount < this.DataSource.Count)
            {
                nMaxMap = ChartHost.FindNMaxElements(this.DataSource, this.ChartInfo.GroupsOverXCount);
            }

            foreach (var item in this.DataSource)
            {
                RingSector pieSector = new RingSector() { Owner = this, DataItem = item };
                pieSector.ActualValue = usingPercents ? pieSector.Value / total : 0;

                bool otherInOthers = false;
                // An item whose label is not among the kept ones is marked for folding into Other.
                if (nMaxMap != null && !nMaxMap.ContainsKey(item.Label))
                {
                    otherInOthers = true;
                }

                // Zero-percent and folded items add their value to otherSum and get no sector or
                // label of their own.
                if (pieSector.Percent == 0 || otherInOthers)
                {
                    otherSum += pieSector.Value;
                    continue;
                }

                // An item's own color wins; otherwise the host generates one.
                pieSector.Color = item.Color ?? this.Host.GenerateColor();
                var value = new PieSectorValue();
                // The binding keeps this label's inside or outside placement in step with the
                // chart's IsValueOut.
                value.SetBinding(
                    PieSectorValue.IsOutsideTheSectorProperty,
                    new Binding { Source = this, Path = new PropertyPath("IsValueOut") });
                this.Sectors.Add(pieSector);
                this.sectorValues.Add(value);
            }

            // Other is added after the loop and only when the folded values sum above zero, so it
            // always closes the ring after the regular sectors.
            if (otherSum > 0) {
                var otherData = new AggregatedDataItem("Other", otherSum, false);
                var color = this.Host.GenerateColor();
                
                RingSector pieSector = new RingSector() { Owner = this, DataItem = otherData, Color = color };
                // Same ratio as the regular sectors: 30 folded out of a total of 120 gives 0.25.
                pieSector.ActualValue = usingPercents ? pieSector.Value / total : 0;

                var value = new PieSectorValue();
                value.SetBinding(
                    PieSectorValue.IsOutsideTheSectorProperty,
                    new Binding { Source = this, Path = new PropertyPath("IsValueOut") });
                this.Sectors.Add(pieSector);
                this.sectorValues.Add(value);
            }

            this.UpdateParts();
			this.DrawChart();
        }

        /// <summary>
        /// Updates the parts geometry.
        /// </summary>
        private void UpdateParts()
        {
            if (this.Sectors.Count > 0)
            {
                for (int i = 0; i < this.Sectors.Count; i++)
                {
                    // Every sector is reset to the chart center here; DrawChart may later shift it
                    // through Explode.
                    this.Sectors[i].Center = this.Center;
                    if (i == 0)
                    {
                        // The first sector starts at the top of the circle, directly above Center
                        // by Radius.
                        this.Sectors[i].FirstCorner = new Point(this.Sectors[i].Center.X, this.Sectors[i].Center.Y - Radius);
                    }
                    else
                    {
                        // Starting at the previous sector's end keeps the ring free of gaps.
                        this.Sectors[i].FirstCorner = this.Sectors[i - 1].SecondCorner;
                    }

                    if (i == this.Sectors.Count - 1)
                    {
                        // The last sector closes on the first sector's start instead of a computed
                        // point, so rounding in TurnVector cannot leave a gap or an overlap.
                        this.Sectors[i].SecondCorner = this.Sectors[0].FirstCorner;
                    }
                    else
                    {
                        // Rotates the start point by the sector's percent of a full turn around
                        // Center at full Radius.
                        this.Sectors[i].SecondCorner = this.TurnVector(this.Sectors[i].FirstCorner, this.Sectors[i].Percent);
                    }

                    Point location = Center;
                    // A sector of 100 percent keeps its label at the center. Otherwise the label
                    // sits at the mid-angle, at 0.8 of Radius inside or 1.2 of Radius outside,
                    // which is 80 or 120 for a radius of 100.
                    if (this.Sectors[i].Percent < 100)
                    {
                        location = TurnVector(Center, this.Sectors[i].FirstCorner, this.Sectors[i].Percent / 2, Radius * (IsValueOut ? 1.2 : .8));
                    }

                    PieSectorValue value;
                    // Creates a label when none exists at this index yet, so sectorValues catches
                    // up with Sectors.
                    if (this.sectorValues.Count == i)
                    {
                        value = new PieSectorValue();
                        value.SetBinding(PieSectorValue.IsOutsideTheSectorProperty, new Binding("IsValueOut") { Source = this });
                        this.sectorValues.Add(value);
                    }

                    if (ChartInfo.ChartLabelType == ChartLabelType.Name)
                    {
                        this.sectorValues[i].Label = this.Sectors[i].Label;
                    }
                    else if (ChartInfo.ChartLabelType == ChartLabelType.NameAndValue)
                    {
                        this.sectorValues[i].Label = string.Format("{0} {1}", this.Sectors[i].Label, this.Sectors[i].FormattedValue);
                    }
                    else if (chartInfo.ChartLabelType == ChartLabelType.Value)
                    {
                        this.sectorValues[i].Label = this.Sectors[i].FormattedValue;
                    }
                    else if (ChartInfo.ChartLabelType == ChartLabelType.None)
                    {
                        // None hides the label; the other types set only the text and leave
                        // visibility as it was.
                        this.sectorValues[i].Visibility = Visibility.Collapsed;
                    }

                    // Moves the label to the location computed above.
                    this.sectorValues[i].Render(location);
                }
            }
        }

        /// <summary>
        /// Draws the chart.
        /// </summary>
        private void DrawChart()
        {
            // Before the template parts exist, nothing is drawn; the computed geometry is kept for
            // the first draw after OnApplyTemplate.
            if (this.workplace == null)return;

            // Clears the sectors. The next line keeps outerplace's first child and removes the
            // labels and comments added by the previous draw.
            this.workplace.Children.Clear();
            while (this.outerplace.Children.Count > 1) this.outerplace.Children.RemoveAt(1);

            for (int i = 0; i < this.Sectors.Count; i++)
            {
                // Explode moves the sector's stored center and corners; UpdateParts resets them
                // the next time it runs.
                if (this.Sectors[i].IsExploded)
                {
                    this.Explode(this.Sectors[i]);
                }

                this.workplace.Children.Add(this.Sectors[i]);
                // Warning, this is really hacky way to make sure 
                // Add the values always below the ring chart, 
                // not clear currently why, but the ring chart always get renderred
                // twice, one on the first round, the next round it'll be well rendered again
                // I guess we have done something wrong here.. This issue might be irrelevant
                // for future version of silverlight.
                this.outerplace.Children.Add(sectorValues[i]);

                // Render comment if present
                if (this.Sectors[i].Comment.Length > 0)
                {
                    var comment = new CommentBlock();
                    comment.Text = this.Sectors[i].Comment;
                    // The comment is anchored at the sector's mid-angle at 0.7 of Radius, then
                    // raised 20 units above that point. Percent / 2 is integer division, so 25
                    // gives 12.
                    var location = TurnVector(this.Sectors[i].Center, this.Sectors[i].FirstCorner, this.Sectors[i].Percent / 2, Radius * .7);
                    comment.SetValue(Canvas.LeftProperty, location.X);
                    comment.SetValue(Canvas.TopProperty, location.Y - 20);
                    this.outerplace.Children.Add(comment);
                }
            }
        }

        /// <summary>
        /// Explodes the specified slice.
        /// </summary>
        /// <param name="sector">The slice.</param>
        private void Explode(RingSector sector)
        {
            double dCenterX = 0;
            double dCenterY = 0;
            // Finds the point a fifth of Radius out along the mid-angle. Center and both corners
            // are then shifted by the same offset, so the sector moves outward without changing
            // shape.
            var center = TurnVector(sector.Center, sector.FirstCorner, sector.Percent / 2, Radius*0.2);
            dCenterX = center.X - sector.Center.X;
            dCenterY = center.Y - sector.Center.Y;
            sector.Center = center;
            sector.FirstCorner = new Point(sector.FirstCorner.X + dCenterX, sector.FirstCorner.Y + dCenterY);
            sector.SecondCorner = new Point(sector.SecondCorner.X + dCenterX, sector.SecondCorner.Y + dCenterY);
        }

        /// <summary>
        /// Turns the vector.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="percent">The percent.</param>
        /// <returns>Turned vector.</returns>
        private Point TurnVector(Point point, int percent)
        {
            // Shorthand for a rotation about the chart's own Center at full Radius.
            return TurnVector(this.Center, point, percent, Radius);
        }

        /// <summary>
        /// Turns the vector.
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="point">The point.</param>
        /// <param name="percent">The percent.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>Turned vector.</returns>
        internal static Point TurnVector(Point center, Point point, int percent, double radius)
        {
            Point result = new Point();

            // The Y difference is flipped because screen Y grows downward, which gives phi in the
            // usual counterclockwise sense.
            double phi = Math.Atan2(center.Y - point.Y, point.X - center.X);
            // Each percent is 0.02π of a turn, so 25 gives π/2 and 100 gives a full 2π.
            double dPhi = percent * Math.PI * .02;

            // Example: with center (100,100), point (100,50) and percent 25, phi is π/2 and
            // becomes π, giving (50,100), so sectors advance counterclockwise on screen.
            result.X = Math.Round(radius * Math.Cos(phi + dPhi), 2) + center.X;
            result.Y = -Math.Round(radius * Math.Sin(phi + dPhi), 2) + center.Y;

            return result;
        }

        public override void UpdateLegendItems()
        {
            // Adds one legend entry per sector, Other included, with the sector's label and color.
            this.LegendItems.Clear();
            foreach (var pieSector in this.sectors)
            {
                this.LegendItems.Add(new NorbeTix.UI.Controls.Charting.ChartLegendItem 
                { 
                    Label = pieSector.Label,
                    Color = pieSector.Color 
                });
            }
        }

        internal void HandleSelection(RingSector pieSector)
        {
            // Finds the data item by label; a selection whose label matches no item, such as
            // Other, does nothing unless some item carries that label.
            AggregatedDataItem item = this.DataSource.FirstOrDefault(i => i.Label == pieSector.Label);
            if (item == null) return;

            // Navigable items get a menu with go-to and browse entries; all other items open the
            // data browser directly.
            if (item.Navigable)
            {
                ContextMenuItem[] items = new ContextMenuItem[2];
                items[0] = new ContextMenuItem(string.Format("Go to {0}", item.Label), i => this.Host.NavigateTo(item));
                items[1] = new ContextMenuItem(string.Format("Browse {0}", item.Label), i => this.Host.BrowseData(item));
                var contextMenu = new ContextMenuView(items);
                contextMenu.AutoHideMenu = true;

                pieSector.ShowMenu(contextMenu);
            }
            else
            {
                this.Host.BrowseData(item);
            }
        }
    }
}

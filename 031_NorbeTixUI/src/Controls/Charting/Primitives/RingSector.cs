/*
 * RingSector is a templated control that draws one sector of a ring chart and reports clicks on it
 * to its owning RingChart. Changes to the Center, FirstCorner and SecondCorner properties call
 * Render, which passes those points and a large-arc flag to two RingSlice template parts, the
 * slice and its overlay. The overlay's mouse events switch the control between the Normal and
 * MouseOver visual states. A left-button release records the pointer position and calls the
 * owner's HandleSelection, and ShowMenu later places a context menu at that recorded point. When
 * Owner is set, FormattedValue and Percent read ActualValue instead of Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Represents ring chart sector
	/// </summary>
	[TemplatePart(Name = SliceElementName, Type = typeof (RingSlice))]
	[TemplateVisualState(Name = StateCommonNormal, GroupName = GroupCommonStates)]
	[TemplatePart(Name = SliceOverlayElementName, Type = typeof (RingSlice))]
	[TemplateVisualState(Name = StateCommonMouseOver, GroupName = GroupCommonStates)]
	public class RingSector : Control
	{
		/// <summary>
		/// Registered with no metadata, so the default is null until a value is assigned directly
		/// or through the DataItem setter.
		/// </summary>
		public static DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof (string),
		                                                                             typeof (RingSector), null);

		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (double),
		                                                                             typeof (RingSector),
		                                                                             new PropertyMetadata(0D));

		/// <summary>
		/// The custom "%" specifier multiplies by 100, so this default expects Value to be a
		/// fraction: 0.256 is shown as "25.6%" and 0.5 as "50%".
		/// </summary>
		public static DependencyProperty ValueStringFormatProperty = DependencyProperty.Register("ValueStringFormat",
		                                                                                         typeof (string),
		                                                                                         typeof (RingSector),
		                                                                                         new PropertyMetadata(
		                                                                                         	"#0.##%"));

		/// <summary>
		/// No change callback is registered, so setting IsExploded only stores the flag and does
		/// not re-render the sector.
		/// </summary>
		private static readonly DependencyProperty IsExplodedProperty = DependencyProperty.Register("IsExploded",
		                                                                                            typeof (bool),
		                                                                                            typeof (RingSector),
		                                                                                            new PropertyMetadata(
		                                                                                            	false));

		/// <summary>
		/// Each of the three geometry properties has a callback that calls Render, so moving any
		/// point redraws both slices at once.
		/// </summary>
		private static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof (Point),
		                                                                                        typeof (RingSector),
		                                                                                        new PropertyMetadata(new Point(0, 0),
		                                                                                                             OnCenterUpdated));

		private static readonly DependencyProperty FirstCornerProperty = DependencyProperty.Register("FirstCorner",
		                                                                                             typeof (Point),
		                                                                                             typeof (RingSector),
		                                                                                             new PropertyMetadata(new Point(0, 0),
		                                                                                                                  OnFirstCornerUpdated));

		private static readonly DependencyProperty SecondCornerProperty = DependencyProperty.Register("SecondCorner",
		                                                                                              typeof (Point),
		                                                                                              typeof (RingSector),
		                                                                                              new PropertyMetadata(new Point(0, 0),
		                                                                                                                   OnSecondCornerUpdated));

		private static readonly DependencyProperty LegendProperty = DependencyProperty.Register("Legend", typeof (string),
		                                                                                        typeof (RingSector),
		                                                                                        new PropertyMetadata(string.Empty));

		public static DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof (string),
		                                                                               typeof (RingSector),
		                                                                               new PropertyMetadata(string.Empty));

		/// <summary>
		/// The default colour is computed once, when the property is registered, by converting
		/// Colors.Blue.
		/// </summary>
		public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof (DesignerColor),
		                                                                             typeof (RingSector),
		                                                                             new PropertyMetadata(
		                                                                             	DesignerColorUtilities
		                                                                             		.ConvertToDesignerColor(
		                                                                             			Colors.Blue)));

		private const string SliceElementName = "PART_Slice";

		private const string SliceOverlayElementName = "PART_SliceOverlay";

		internal const string GroupCommonStates = "CommonStates";

		internal const string StateCommonNormal = "Normal";

		internal const string StateCommonMouseOver = "MouseOver";

		/// <summary>
		/// Both fields are filled from the template in OnApplyTemplate and stay null until it runs.
		/// </summary>
		private RingSlice slice;
		private RingSlice sliceOverlay;
		private AggregatedDataItem dataItem;
		private bool isHovered;
		/// <summary>
		/// Set on each left-button release handled with an Owner, and read by ShowMenu to anchor
		/// the menu. Until the first such click it has not been assigned.
		/// </summary>
		private GlobalPoint mousePoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="RingSector"/>
		/// </summary>
		public RingSector()
		{
			// The visual style is looked up through the theme manager under this key, so the
			// template must provide the PART_Slice and PART_SliceOverlay elements.
			ThemeManager.SetStyleKey(this, "ChartsPrimitives.RingSector");
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The direct cast throws InvalidCastException if the template part exists but is not a
			// RingSlice. A missing part simply yields null.
			slice = (RingSlice)GetTemplateChild(SliceElementName);

			// Handlers are detached from the previous overlay before a new one is fetched. This
			// way a reapplied template does not leave the old element wired to this control or
			// subscribe twice.
			if (sliceOverlay != null)
			{
				sliceOverlay.MouseEnter -= OnMouseEnter;
				sliceOverlay.MouseLeave -= OnMouseLeave;
				sliceOverlay.MouseLeftButtonUp -= OnMouseLeftButtonUp;
			}

			sliceOverlay = (RingSlice)GetTemplateChild(SliceOverlayElementName);
			if (sliceOverlay != null)
			{
				sliceOverlay.MouseEnter += OnMouseEnter;
				sliceOverlay.MouseLeave += OnMouseLeave;
				sliceOverlay.MouseLeftButtonUp += OnMouseLeftButtonUp;
			}

			// Rendering here draws any geometry that was set before the template parts existed.
			Render();
		}

		public AggregatedDataItem DataItem
		{
			get { return dataItem; }
			set
			{
				dataItem = value;
				Label = value.Label;
				Value = Convert.ToDouble(value.Value);
			}
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		/// <summary>
		/// Value property DP
		/// </summary>
		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public string ValueStringFormat
		{
			get { return (string)GetValue(ValueStringFormatProperty); }
			set { SetValue(ValueStringFormatProperty, value); }
		}

		/// <summary>
		/// A plain CLR property. Setting it switches FormattedValue and Percent to ActualValue and
		/// enables selection on click.
		/// </summary>
		public RingChart Owner { get; set; }

		public string FormattedValue
		{
			// The value is formatted with the invariant culture, so the decimal separator is
			// always a dot. For example, ActualValue 0.125 with the default format gives "12.5%".
			get { return string.Format((Owner != null ? ActualValue : Value).ToString(ValueStringFormat, System.Globalization.CultureInfo.InvariantCulture)); }
		}

		/// <summary>
		/// Has no change notification, so updating it does not call Render. The large-arc decision
		/// uses it only on the next render.
		/// </summary>
		public double ActualValue { get; set; }

		public bool IsExploded
		{
			get { return (bool)GetValue(IsExplodedProperty); }
			set { SetValue(IsExplodedProperty, value); }
		}

		internal int Percent
		{
			get
			{
				// The value is treated as a fraction of the whole ring. Math.Round rounds halves
				// to even, so 0.625 gives 62.5, then 62, and 0.005 gives 0.5, then 0.
				double value = Owner != null ? (double)ActualValue : Value;
				return (int)Math.Round(value * 100);
			}
		}

		#region Model

		/// <summary>
		/// Center property DP
		/// </summary>
		public Point Center
		{
			get { return (Point)GetValue(CenterProperty); }
			set { SetValue(CenterProperty, value); }
		}

		/// <summary>
		/// The "as" cast guards against the callback being raised for an object that is not a
		/// RingSector.
		/// </summary>
		private static void OnCenterUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as RingSector;

			if (control == null)
				return;
			control.Render();
		}

		/// <summary>
		/// FirstCorner property DP
		/// </summary>
		public Point FirstCorner
		{
			get { return (Point)GetValue(FirstCornerProperty); }
			set { SetValue(FirstCornerProperty, value); }
		}

		private static void OnFirstCornerUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as RingSector;

			if (control == null)
				return;
			control.Render();
		}

		/// <summary>
		/// SecondCorner property DP
		/// </summary>
		public Point SecondCorner
		{
			get { return (Point)GetValue(SecondCornerProperty); }
			set { SetValue(SecondCornerProperty, value); }
		}

		private static void OnSecondCornerUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as RingSector;

			if (control == null)
				return;
			control.Render();
		}

		/// <summary>
		/// Legend property DP
		/// </summary>
		public string Legend
		{
			get { return (string)GetValue(LegendProperty); }
			set { SetValue(LegendProperty, value); }
		}

		#endregion

		public string Comment
		{
			get { return (string)GetValue(CommentProperty); }
			set { SetValue(CommentProperty, value); }
		}

		#region IsHovered

		/// <summary>
		/// Gets or sets a value indicating whether the slice is hovered over.
		/// </summary>
		protected bool IsHovered
		{
			get { return isHovered; }
			private set
			{
				// The state change is raised only when the value actually flips, so repeated enter
				// or leave events do not restart the visual transition.
				var oldValue = this.isHovered;
				this.isHovered = value;

				if (oldValue != this.isHovered)
				{
					this.OnIsHoveredPropertyChanged(oldValue, value);
				}
			}
		}

		/// <summary>
		/// Change visual state when IsHovered property has change
		/// </summary>
		/// <param name="oldValue">Old value of IsHovered</param>
		/// <param name="newValue">New value of IsHovered</param>
		protected virtual void OnIsHoveredPropertyChanged(bool oldValue, bool newValue)
		{
			// The state names must match the visual states declared in the template. A template
			// without them leaves the appearance unchanged, because GoToState just returns false.
			VisualStateManager.GoToState(this, newValue ? StateCommonMouseOver : StateCommonNormal, true);
		}

		#endregion

		#region Event handlers

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Without an Owner the click is ignored and left unhandled, so it keeps bubbling to
			// parent elements.
			if (Owner != null)
			{
				// The position is stored before HandleSelection runs, so the owner can call
				// ShowMenu during selection and get the current click point.
				mousePoint = new GlobalPoint(e);
				Owner.HandleSelection(this);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handles MouseEnter event of the internal elements
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			IsHovered = true;
		}

		/// <summary>
		/// Handles MouseLeave event of the internal elements
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			IsHovered = false;
		}

		#endregion

		/// <summary>
		/// The menu is stuck to the position of the most recent handled click, not to the current
		/// pointer position.
		/// </summary>
		internal void ShowMenu(ContextMenuView menuView)
		{
			menuView.StickTo = mousePoint;
			menuView.Show();
		}

		public DesignerColor Color
		{
			get { return (DesignerColor)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		/// <summary>
		/// Both slices receive the same geometry, which keeps the overlay exactly over the visible
		/// slice. Only slice is checked here, so the overlay is assumed present whenever the slice
		/// is.
		/// </summary>
		private void Render()
		{
			if (slice == null)
				return;

			// A sector above 50 percent spans more than 180 degrees and needs the large-arc flag.
			// Percent 62 passes true, while exactly 50 passes false.
			slice.Render(Center, FirstCorner, SecondCorner, Percent > 50);
			sliceOverlay.Render(Center, FirstCorner, SecondCorner, Percent > 50);
		}
	}
}

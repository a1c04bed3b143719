/*
 * Draws one horizontal bar whose indicator width is a fraction of its template container's width,
 * plus optional legend and percent text blocks. Value, or ActualValue once an Owner chart is set,
 * flows through UpdateIndicator into RenderBar. That happens on Value changes, on Loaded and on
 * every size change, but nothing is drawn until OnApplyTemplate has found the indicator and
 * container parts. OnApplyTemplate also moves the mouse handlers onto the current overlay border
 * and measures the text blocks. Hover and ShowContainer drive visual states, and a click on the
 * overlay is passed to SelectionHandler.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Utilities;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Used by the <see cref="BarGraph"/>.
	/// </summary>
	[TemplatePart(Name = Bar.IndicatorElementName, Type = typeof(Border))]
	[TemplatePart(Name = Bar.ContainerElementName, Type = typeof(Border))]
	[TemplatePart(Name = Bar.LabelLegendElementName, Type = typeof(TextBlock))]
	[TemplatePart(Name = Bar.LabelPercentElementName, Type = typeof(TextBlock))]
	[TemplateVisualState(Name = Bar.StateCommonNormal, GroupName = Bar.GroupCommonStates)]
	[TemplateVisualState(Name = Bar.StateCommonMouseOver, GroupName = Bar.GroupCommonStates)]
	[TemplateVisualState(Name = Bar.StateSelectionSelected, GroupName = Bar.GroupSelectionStates)]
	[TemplateVisualState(Name = Bar.StateSelectionUnselected, GroupName = Bar.GroupSelectionStates)]
	[TemplateVisualState(Name = Bar.StateRevealShownInContainer, GroupName = Bar.GroupRevealStates)]
	[TemplateVisualState(Name = Bar.StateRevealShown, GroupName = Bar.GroupRevealStates)]
	public class Bar : Control
	{
		/// <summary>
		/// Names passed to GetTemplateChild in OnApplyTemplate; a template without one of these
		/// parts leaves the matching field null.
		/// </summary>
		private const string IndicatorElementName = "IndicatorElement";
		private const string OverlayElementName = "OverlayElement";
		private const string ContainerElementName = "ContainerElement";

		private const string LabelLegendElementName = "LabelLegendElement";
		private const string LabelPercentElementName = "LabelPercentElement";

		#region Visual State Control

		/// <summary>
		/// The CommonStates group is entered on hover changes, and the RevealStates group follows
		/// ShowContainer.
		/// </summary>
		internal const string GroupCommonStates = "CommonStates";
		internal const string StateCommonNormal = "Normal";
		internal const string StateCommonMouseOver = "MouseOver";

		internal const string GroupSelectionStates = "SelectionStates";
		internal const string StateSelectionUnselected = "Unselected";
		internal const string StateSelectionSelected = "Selected";

		internal const string GroupRevealStates = "RevealStates";
		internal const string StateRevealShown = "Shown";
		internal const string StateRevealShownInContainer = "ShownInContainer";

		#endregion Visual State Control

		#region DependencyProperties & CLR properties
		/// <summary>
		/// Identifies the <see cref="BarColor"/> dependency property.
		/// </summary>
		public static DependencyProperty BarColorProperty = DependencyProperty.Register("BarColor", typeof(DesignerColor), typeof(Bar), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="ShowContainer"/> dependency property.
		/// </summary>
		public static DependencyProperty ShowContainerProperty = DependencyProperty.Register("ShowContainer", typeof(bool), typeof(Bar), new PropertyMetadata(false, OnShowContainerChanged));

		/// <summary>
		/// Identifies the <see cref="Value"/> dependency property.
		/// </summary>
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Bar), new PropertyMetadata(0.0, OnValueUpdate));

		/// <summary>
		/// Identifies the <see cref="ValueStringFormat"/> dependency property.
		/// </summary>
		public static DependencyProperty ValueStringFormatProperty = DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(Bar), new PropertyMetadata("#0.##%"));

		/// <summary>
		/// Identifies the <see cref="Label"/> dependency property.
		/// </summary>
		public static DependencyProperty LegendProperty = DependencyProperty.Register("Label", typeof(string), typeof(Bar), null);

		public DesignerColor BarColor
		{
			get
			{
				return (DesignerColor)GetValue(BarColorProperty);
			}
			set
			{
				SetValue(BarColorProperty, value);
			}
		}

		public bool ShowContainer
		{
			get
			{
				return (bool)GetValue(ShowContainerProperty);
			}
			set
			{
				SetValue(ShowContainerProperty, value);
			}
		}

		/// <summary>
		/// Switches the reveal state as soon as the property changes; OnLoaded applies it again so
		/// a value set before the template existed still takes effect.
		/// </summary>
		public static void OnShowContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Bar bar = d as Bar;
			if (bar != null)
			{
				bar.ChangeContainerVisualState();
			}
		}

		/// <summary>
		/// Gets or sets the value represented by the <see cref="Bar"/>.
		/// </summary>
		/// <value>The value represented by the <see cref="Bar"/>.</value>
		public double Value
		{
			get
			{
				return (double)GetValue(ValueProperty);
			}
			set
			{
				SetValue(ValueProperty, value);
			}
		}

		/// <summary>
		/// Redraws the bar; before the template parts exist UpdateIndicator returns early, and
		/// OnLoaded does the first render.
		/// </summary>
		public static void OnValueUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Bar bar = d as Bar;
			if (bar != null)
			{
				bar.UpdateIndicator();
			}
		}

		/// <summary>
		/// Gets or sets a string to format the <see cref="Bar.Value"/> for label display.
		/// The default is "#0.##%".
		/// </summary>
		/// <value>The string to format the <see cref="Bar.Value"/> for label display.</value>
		public string ValueStringFormat
		{
			get
			{
				return (string)GetValue(ValueStringFormatProperty);
			}
			set
			{
				SetValue(ValueStringFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the legend for the <see cref="Bar"/>.
		/// </summary>
		/// <value>The legend for the <see cref="Bar"/>.</value>
		public string Label
		{
			get
			{
				return (string)GetValue(LegendProperty);
			}
			set
			{
				SetValue(LegendProperty, value);
			}
		}

		public AggregatedDataItem DataItem
		{
			get { return dataItem; }
			// Dereferences value, so assigning null throws; setting Value here fires
			// OnValueUpdate, so assigning a data item also redraws the bar.
			set
			{
				dataItem = value;
				Label = value.Label;
				Value = Convert.ToDouble(value.Value);
			}
		}

		public string FormattedValue
		{
			get
			{
				// Uses the same value source as UpdateIndicator. With Value 0.256 and the default
				// "#0.##%", the % specifier multiplies by 100, giving "25.6%", or "(25.6%)" when
				// ShowLabel is true. Invariant culture keeps the decimal point fixed.
				double value = (Owner != null)
					? ActualValue
					: Value;
				string format = ShowLabel ? "({0})" : "{0}";
				return string.Format(format, value.ToString(ValueStringFormat, CultureInfo.InvariantCulture));
			}
		}
		#endregion DependencyProperties & CLR properties

		#region Constructors

		public Bar()
		{
			// SizeChanged re-renders because the bar width depends on container.ActualWidth, which
			// is 0 before the first layout pass.
			Loaded += OnLoaded;
			SizeChanged += OnBarSizeChanged;
		}

		#endregion Constructors

		#region event handlers
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			UpdateIndicator();
			ChangeContainerVisualState();
		}

		void OnBarSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateIndicator();
		}

		#endregion

		#region Overriding Methods

		/// <summary>
		/// Loads the indicator in a valid state.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Direct casts: a missing part yields null, but a part of another type throws
			// InvalidCastException.
			indicator = (Border)GetTemplateChild(IndicatorElementName);
			container = (Border)GetTemplateChild(ContainerElementName);
			txtLegend = (TextBlock)GetTemplateChild(LabelLegendElementName);
			txtPercent = (TextBlock)GetTemplateChild(LabelPercentElementName);

			// Before retrieving the new overlay, clear any previous associations
			if (overlay != null)
			{
				overlay.MouseEnter -= OnMouseEnter;
				overlay.MouseLeave -= OnMouseLeave;
				overlay.MouseLeftButtonUp -= OnMouseLeftButtonUp;
			}
			// The template can be applied more than once, so handlers move from the old overlay to
			// the new one rather than piling up.
			overlay = (Border)GetTemplateChild(OverlayElementName);
			if (overlay != null)
			{
				overlay.MouseEnter += OnMouseEnter;
				overlay.MouseLeave += OnMouseLeave;
				overlay.MouseLeftButtonUp += OnMouseLeftButtonUp;
			}
			// Runs after the text block fields are set. ShowLabel and ShowPercentage are plain
			// fields with no change notification, so they must be set before the template is
			// applied to affect visibility.
			UpdateLabelHostWidth();
		}

		/// <summary>
		/// Gives the text blocks explicit widths. It only has an effect after OnApplyTemplate has
		/// found them, and a block missing from the template is skipped.
		/// </summary>
		public void UpdateLegendElementsWidth(double labelWidth, double percentWidth)
		{
			if (txtLegend != null) txtLegend.Width = labelWidth;
			if (txtPercent != null) txtPercent.Width = percentWidth;
		}

		#endregion Overriding Methods

		#region Auxiliary methods
		protected virtual void UpdateIndicator()
		{
			// Guards against rendering before the template is applied or when these parts are
			// absent from it.
			if (indicator == null || container == null) return;
			double value = (Owner != null)
				? ActualValue
				: Value;
			RenderBar(value);
		}

		#region Handling "IsMouseOver" property changes

		/// <summary>
		/// Tracks ownership of the IsMouseOver property.
		/// </summary>
		private bool isHovered;

		protected bool IsHovered
		{
			get
			{
				return this.isHovered;
			}

			private set
			{
				// Only a real change calls OnIsHoveredPropertyChanged, so repeated enter or leave
				// events do not re-trigger the visual state.
				bool wasHovered = this.isHovered;
				this.isHovered = value;

				if (wasHovered != this.isHovered)
				{
					this.OnIsHoveredPropertyChanged(wasHovered, value);
				}
			}
		}

		/// <summary>
		/// Handles updating the visual state based on the new value of the IsHovered dependecy property.
		/// </summary>
		/// <param name="oldValue">Previous value of the IsHovered dependecy property.</param>
		/// <param name="newValue">New value of the IsHovered dependecy property</param>
		protected virtual void OnIsHoveredPropertyChanged(bool oldValue, bool newValue)
		{
			// Passing true lets the template animate the transition between Normal and MouseOver.
			VisualStateManager.GoToState(this, newValue ? StateCommonMouseOver : StateCommonNormal, true);
		}
		#endregion

		#region Selection event handling
		/// <summary>
		/// The function used to handle the selection of this <see cref="Bar"/>
		/// </summary>
		public Action<Bar> SelectionHandler = null;
		#region Mouse click handling
		void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The click is marked handled only when a handler exists; otherwise it keeps bubbling
			// to parent elements.
			if (SelectionHandler != null)
			{
				SelectionHandler(this);
                e.Handled = true;
			}
		}
		void OnMouseEnter(object sender, MouseEventArgs e)
		{
			IsHovered = true;
		}
		void OnMouseLeave(object sender, MouseEventArgs e)
		{
			IsHovered = false;
		}

		internal void ShowMenu(ContextMenuView menuView)
		{
			// Anchors the menu to the overlay border, which is null until OnApplyTemplate has run.
			menuView.ShowAtRight(overlay);
		}
		#endregion

		#endregion

		protected virtual void RenderBar(double value)
		{
			// Treats value as a fraction of the container width: 0.4 with a container ActualWidth
			// of 200 gives an 80-wide indicator. The overlay gets the same width, so the hover and
			// click area matches the drawn bar.
			indicator.Width = overlay.Width = value * container.ActualWidth;
			// Rounds only the right end of the bar; together with left alignment and a two-column
			// span, the bar grows rightward from the left edge of the grid.
			indicator.CornerRadius = overlay.CornerRadius = new CornerRadius(0, 3, 3, 0);
			indicator.SetValue(Grid.ColumnSpanProperty, 2);
			overlay.SetValue(Grid.ColumnSpanProperty, 2);
			indicator.HorizontalAlignment =	 overlay.HorizontalAlignment = HorizontalAlignment.Left;
		}

		/// <summary>
		/// Template part references filled by OnApplyTemplate; null until then or when a part is
		/// missing.
		/// </summary>
		protected Border indicator;
		protected Border overlay;
		protected Border container;
		protected TextBlock txtLegend;
		protected TextBlock txtPercent;
		private AggregatedDataItem dataItem;

		private void ChangeContainerVisualState()
		{
			// True places the bar inside its visible container; false shows the bar alone.
			if (ShowContainer)
			{
				VisualStateManager.GoToState(this, StateRevealShownInContainer, true);
			}
			else
			{
				VisualStateManager.GoToState(this, StateRevealShown, true);
			}
		}

		private IChart owner;
		/// <summary>
		/// When non-null, UpdateIndicator and FormattedValue read ActualValue instead of Value.
		/// Setting Owner or ActualValue does not redraw; the next Value change, resize or load
		/// picks them up.
		/// </summary>
		public IChart Owner { get { return owner; } set { owner = value; } }

		private double actualValue;
		public double ActualValue
		{
			get { return actualValue; }
			set { actualValue = value; }
		}

		private bool showLabel;
		/// <summary>
		/// Read on template application, to show or collapse the legend, and by FormattedValue, to
		/// add parentheses.
		/// </summary>
		public bool ShowLabel
		{
			get { return showLabel; }
			set { showLabel = value; }
		}
		private bool showPercentage;

		/// <summary>
		/// Read only in UpdateLabelHostWidth, so it must be set before the template is applied.
		/// </summary>
		public bool ShowPercentage
		{
			get { return showPercentage; }
			set { showPercentage = value; }
		}
		private double legendTextWidth;
		/// <summary>
		/// Natural widths recorded by UpdateLabelHostWidth, suitable as arguments to
		/// UpdateLegendElementsWidth.
		/// </summary>
		public double LegendTextWidth
		{
			get { return legendTextWidth; }
			private set { legendTextWidth = value; }
		}
		private double legendPercentWidth;
		public double LegendPercentWidth
		{
			get { return legendPercentWidth; }
			private set { legendPercentWidth = value; }
		}

		private void UpdateLabelHostWidth()
		{
			if (txtLegend != null)
			{
				txtLegend.Visibility = ShowLabel ? Visibility.Visible : Visibility.Collapsed;
				// Measuring with infinite space yields the text's natural width. A collapsed
				// element measures to 0, so a hidden label records width 0.
				txtLegend.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				// An infinite desired width is not stored, so the previous recorded width is kept.
				if (!double.IsPositiveInfinity(txtLegend.DesiredSize.Width)) LegendTextWidth = txtLegend.DesiredSize.Width;
			}
			if (txtPercent != null)
			{
				txtPercent.Visibility = ShowPercentage ? Visibility.Visible : Visibility.Collapsed;
				txtPercent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				if (!double.IsPositiveInfinity(txtPercent.DesiredSize.Width)) LegendPercentWidth = txtPercent.DesiredSize.Width;
			}
		}
		#endregion
	}
}

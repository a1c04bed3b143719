using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Represents win/loose bar element in vertical char orientation.
	/// </summary>
	public class WinLooseBar : Bar
	{
		/// <summary>
		/// Initializes an instance of the <see cref="WinLooseBar"/> class.
		/// </summary>
		public WinLooseBar()
		{
			ThemeManager.SetStyleKey(this, "ChartsPrimitives.WinLooseBar");
		}

		/// <summary>
		/// Gets or sets a value indicating, whether a bar has positive height.
		/// </summary>
		public bool IsPositiveBar { get; set; }

		/// <summary>
		/// Updates the bar height.
		/// </summary>
		protected override void UpdateIndicator()
		{
			// Only indicator is checked; overlay is assumed to come with it.
			if (indicator == null)
				return;

			var value = Owner != null ? ActualValue : Value;

			var action = IsPositiveBar ? (Action<double>) RenderPositiveBar : RenderNegativeBar;

			if (action != null)
				action(value);
		}

		/// <summary>
		/// Renders the bar with positive ration
		/// </summary>
		/// <param name="value">Ration value</param>
		private void RenderPositiveBar(double value)
		{
			// Only row placement and corner rounding change here. Height is not set, and the value
			// is not used.
			indicator.CornerRadius = overlay.CornerRadius = new CornerRadius(3, 3, 0, 0);
			indicator.SetValue(Grid.RowProperty, 0);
			overlay.SetValue(Grid.RowProperty, 0);
		}

		/// <summary>
		/// Renders the bar with negative ration
		/// </summary>
		/// <param name="value">Ration value</param>
		private void RenderNegativeBar(double value)
		{
			// A negative bar goes to the lower row with its bottom corners rounded, so it hangs
			// below the baseline.
			indicator.CornerRadius = overlay.CornerRadius = new CornerRadius(0, 0, 3, 3);
			indicator.SetValue(Grid.RowProperty, 1);
			overlay.SetValue(Grid.RowProperty, 1);
		}
	}
}

using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Represents simple bar
	/// </summary>
	public class SimpleBar : Bar
	{
		/// <summary>
		/// Initializes an instance of the <see cref="SimpleBar"/> class.
		/// </summary>
		public SimpleBar()
		{
			ThemeManager.SetStyleKey(this, "ChartsPrimitives.Bar");
		}

		/// <summary>
		/// Gets or sets a value indicating, whether a bar has positive width.
		/// </summary>
		public bool IsPositiveBar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating, whether the results column is mixed one.
		/// </summary>
		public bool IsMixedBar { get; set; }

		/// <summary>
		/// Updates the bar width.
		/// </summary>
		protected override void UpdateIndicator()
		{
			// The bar is not drawn until the template parts exist; overlay is assumed present
			// whenever indicator is.
			if (indicator == null || container == null)
				return;

			var value = Owner != null ? ActualValue : Value;

			// A mixed column splits the width in two halves around a center line, while a plain
			// bar uses the base rendering.
			Action<double> action = IsMixedBar
			                        	? IsPositiveBar ? (Action<double>) RenderPositiveBar : RenderNegativeBar
			                        	: RenderBar;

			if (action != null)
				action(value);
		}

		/// <summary>
		/// Renders the bar with positive ration
		/// </summary>
		/// <param name="value">Ration value</param>
		private void RenderPositiveBar(double value)
		{
			// Half the container width is the full scale for each side, so a value of 0.5 in a
			// 200-wide container gives a 50-wide bar. The sign is dropped, so the column decides
			// the direction.
			indicator.Width = overlay.Width = Math.Abs(value*container.ActualWidth)/2;
			indicator.CornerRadius = overlay.CornerRadius = new CornerRadius(0, 3, 3, 0);
			indicator.SetValue(Grid.ColumnProperty, 1);
			overlay.SetValue(Grid.ColumnProperty, 1);
			indicator.HorizontalAlignment = overlay.HorizontalAlignment = HorizontalAlignment.Left;
		}

		/// <summary>
		/// Renders the bar with negative ration
		/// </summary>
		/// <param name="value">Ration value</param>
		private void RenderNegativeBar(double value)
		{
			// The bar sits in the left column, aligned right, so it grows leftward from the center
			// line.
			indicator.Width = overlay.Width = Math.Abs(value*container.ActualWidth)/2;
			indicator.CornerRadius = overlay.CornerRadius = new CornerRadius(3, 0, 0, 3);
			indicator.SetValue(Grid.ColumnProperty, 0);
			overlay.SetValue(Grid.ColumnProperty, 0);
			indicator.HorizontalAlignment = overlay.HorizontalAlignment = HorizontalAlignment.Right;
		}
	}
}

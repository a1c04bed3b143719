/*
 * A column-header button that shows filter state through two template indicators. ShowCurrentState
 * shows the filter indicator as active when the column is filtered. It shows nothing when the
 * column is unfiltered or the button is disabled. ShowNextState previews what a click would do.
 * Hover switches between the two only while filtered, so entering shows the remove indicator and
 * leaving restores the filter indicator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.DataGrid
{
	[TemplatePart(Name = "RemoveFilterIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	[TemplatePart(Name = "FilterIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	public class SilverDataGridFilterActionButton : Button
	{
		private SilverDataGridColumnActionIndicator filterIndicator;
		private SilverDataGridColumnActionIndicator removeFilterIndicator;
		/// <summary>
		/// Setting IsFiltered redraws at once, and OnApplyTemplate redraws again once the
		/// indicators exist.
		/// </summary>
		private bool isFiltered;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			filterIndicator = GetTemplateChild("FilterIndicator") as SilverDataGridColumnActionIndicator;
			removeFilterIndicator = GetTemplateChild("RemoveFilterIndicator") as SilverDataGridColumnActionIndicator;

			ShowCurrentState();
		}

		public bool IsFiltered
		{
			get { return isFiltered; }
			set
			{
				isFiltered = value;
				ShowCurrentState();
			}
		}

		public void ShowCurrentState()
		{
			// Both indicators start collapsed so that only the one chosen below becomes visible.
			if (filterIndicator != null)
				filterIndicator.Visibility = Visibility.Collapsed;

			if (removeFilterIndicator != null)
				removeFilterIndicator.Visibility = Visibility.Collapsed;

			// A disabled button shows no indicator at all.
			if (!this.IsEnabled)
				return;

			if (IsFiltered)
			{
				if (filterIndicator != null)
				{
					filterIndicator.IsActive = true;
					filterIndicator.Visibility = Visibility.Visible;
				}
					
				if (removeFilterIndicator != null)
					removeFilterIndicator.IsActive = false;
			}
			else
			{
				// In the unfiltered case nothing becomes visible; only the IsActive flags change.
				if (filterIndicator != null)
					filterIndicator.IsActive = false;

				if (removeFilterIndicator != null)
					removeFilterIndicator.IsActive = true;
			}
		}

		/// <summary>
		/// Previews the click result: when filtered it shows the remove indicator, and when
		/// unfiltered it shows the filter indicator.
		/// </summary>
		public void ShowNextState()
		{
			if (filterIndicator != null)
				filterIndicator.Visibility = Visibility.Collapsed;

			if (removeFilterIndicator != null)
				removeFilterIndicator.Visibility = Visibility.Collapsed;

			if (!this.IsEnabled)
				return;

			if (IsFiltered)
			{
				if (removeFilterIndicator != null)
					removeFilterIndicator.Visibility = Visibility.Visible;
			}
			else 
			{
				if (filterIndicator != null)
					filterIndicator.Visibility = Visibility.Visible;
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			// Unfiltered buttons get no hover preview.
			if (IsFiltered) // reverse
				ShowNextState();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (IsFiltered) // reverse
				ShowCurrentState();
		}
	}
}

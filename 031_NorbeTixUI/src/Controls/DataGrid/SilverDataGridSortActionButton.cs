/*
 * A column-header button that shows sort state through three template indicators. ShowCurrentState
 * shows the ascending or descending indicator to match SortOrder, and shows none for any other
 * value. ShowNextState previews the click cycle: none leads to ascending, ascending to descending,
 * and descending to remove. Hover previews only while sorted; for example, an ascending column
 * shows the descending indicator on enter and the ascending one again on leave.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorveNor.Design.Report;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.DataGrid
{
	[TemplatePart(Name = "RemoveSortIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	[TemplatePart(Name = "AscIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	[TemplatePart(Name = "DescIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	public class SilverDataGridSortActionButton : Button
	{
		private SilverDataGridColumnActionIndicator ascIndicator;
		private SilverDataGridColumnActionIndicator descIndicator;
		private SilverDataGridColumnActionIndicator removeSortIndicator;
		/// <summary>
		/// Setting SortOrder redraws at once, and OnApplyTemplate redraws again once the indicators
		/// exist.
		/// </summary>
		private SortOrder sortOrder;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			ascIndicator = GetTemplateChild("AscIndicator") as SilverDataGridColumnActionIndicator;
			descIndicator = GetTemplateChild("DescIndicator") as SilverDataGridColumnActionIndicator;
			removeSortIndicator = GetTemplateChild("RemoveSortIndicator") as SilverDataGridColumnActionIndicator;

			ShowCurrentState();
		}

		public SortOrder SortOrder
		{
			get { return sortOrder; }
			set
			{
				sortOrder = value;
				ShowCurrentState();
			}
		}

		public void ShowCurrentState()
		{
			// All three are collapsed first so only the indicator chosen below is visible. This
			// method does not check IsEnabled.
			if (ascIndicator != null)
				ascIndicator.Visibility = Visibility.Collapsed;

			if (descIndicator != null)
				descIndicator.Visibility = Visibility.Collapsed;

			if (removeSortIndicator != null)
				removeSortIndicator.Visibility = Visibility.Collapsed;

			// Ascending activates and shows its own indicator and deactivates the descending one.
			if (SortOrder == SortOrder.Ascending)
			{
				if (ascIndicator != null)
				{
					ascIndicator.IsActive = true;
					ascIndicator.Visibility = Visibility.Visible;
				}

				if (descIndicator != null)
					descIndicator.IsActive = false;
			}
			else if (SortOrder == SortOrder.Descending)
			{
				if (descIndicator != null)
				{
					descIndicator.IsActive = true;
					descIndicator.Visibility = Visibility.Visible;
				}

				if (ascIndicator != null)
					ascIndicator.IsActive = false;
			}
			else
			{
				if (ascIndicator != null)
					ascIndicator.IsActive = false;

				if (descIndicator != null)
					descIndicator.IsActive = false;
			}
		}

		public void ShowNextState()
		{
			// hide all states
			if (ascIndicator != null)
				ascIndicator.Visibility = Visibility.Collapsed;
			if (descIndicator != null)
				descIndicator.Visibility = Visibility.Collapsed;
			if (removeSortIndicator != null)
				removeSortIndicator.Visibility = Visibility.Collapsed;

			// A disabled button ends with every indicator collapsed.
			if (!this.IsEnabled)
				return;

			// show next state
			if (SortOrder == SortOrder.None)
			{
				if (ascIndicator != null)
					ascIndicator.Visibility = Visibility.Visible;
			}
			else if (SortOrder == SortOrder.Ascending)
			{
				if (descIndicator != null)
					descIndicator.Visibility = Visibility.Visible;
			}
			else if (SortOrder == SortOrder.Descending)
			{
				if (removeSortIndicator != null)
					removeSortIndicator.Visibility = Visibility.Visible;
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			// Unsorted columns get no hover preview, so None never reaches ShowNextState from
			// hover.
			if (SortOrder == SortOrder.Ascending || SortOrder == SortOrder.Descending) // reverse
				ShowNextState();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (SortOrder == SortOrder.Ascending || SortOrder == SortOrder.Descending) // reverse
				ShowCurrentState();
		}
	}
}

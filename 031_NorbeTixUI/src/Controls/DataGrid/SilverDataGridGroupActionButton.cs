/*
 * A column-header button that shows grouping state through two template indicators.
 * ShowCurrentState shows the active group indicator while grouped. When not grouped it shows
 * nothing and marks both indicators inactive. ShowNextState previews the click result. Hover runs
 * it only while grouped, so entering shows the remove indicator and leaving restores the group
 * indicator.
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
	[TemplatePart(Name = "GroupIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	[TemplatePart(Name = "RemoveGroupIndicator", Type = typeof(SilverDataGridColumnActionIndicator))]
	public class SilverDataGridGroupActionButton : Button
	{
		private SilverDataGridColumnActionIndicator groupIndicator;
		private SilverDataGridColumnActionIndicator removeGroupIndicator;
		/// <summary>
		/// Setting IsGrouped redraws at once, and OnApplyTemplate redraws again once the indicators
		/// exist.
		/// </summary>
		private bool isGrouped;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			groupIndicator = GetTemplateChild("GroupIndicator") as SilverDataGridColumnActionIndicator;
			removeGroupIndicator = GetTemplateChild("RemoveGroupIndicator") as SilverDataGridColumnActionIndicator;

			ShowCurrentState();
		}

		public bool IsGrouped
		{
			get { return isGrouped; }
			set 
			{ 
				isGrouped = value;
				ShowCurrentState();
			}
		}

		public void ShowCurrentState()
		{
			// Both indicators are collapsed before one is chosen, so at most one is visible.
			if (groupIndicator != null)
				groupIndicator.Visibility = Visibility.Collapsed;

			if (removeGroupIndicator != null)
				removeGroupIndicator.Visibility = Visibility.Collapsed;

			// A disabled button ends with both indicators collapsed.
			if (!this.IsEnabled)
				return;

			if (IsGrouped)
			{
				if (groupIndicator != null)
				{
					groupIndicator.IsActive = true;
					groupIndicator.Visibility = Visibility.Visible;
				}

				if (removeGroupIndicator != null)
					removeGroupIndicator.IsActive = false;
			}
			else
			{
				if (groupIndicator != null)
					groupIndicator.IsActive = false;

				if (removeGroupIndicator != null)
					removeGroupIndicator.IsActive = false;
			}
		}

		/// <summary>
		/// When grouped it shows the remove indicator; otherwise it shows the group indicator.
		/// </summary>
		public void ShowNextState()
		{
			// When disabled, it returns before collapsing anything, so the visibilities stay as
			// they were.
			if (!this.IsEnabled)
				return;

			if (groupIndicator != null)
				groupIndicator.Visibility = Visibility.Collapsed;

			if (removeGroupIndicator != null)
				removeGroupIndicator.Visibility = Visibility.Collapsed;

			if (IsGrouped)
			{
				if (removeGroupIndicator != null)
					removeGroupIndicator.Visibility = Visibility.Visible;
			}
			else
			{
				if (groupIndicator != null)
					groupIndicator.Visibility = Visibility.Visible;
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			// Ungrouped buttons get no hover preview.
			if (IsGrouped) // reverse
				ShowNextState();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (IsGrouped) // reverse
				ShowCurrentState();
		}
	}
}

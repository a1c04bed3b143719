/*
 * Shows a SilverPart's action buttons (actions menu, help, collapse, expand, close) and the
 * separators between them. Assigning SilverPart picks a style key from the owner's settings,
 * applies the template and subscribes to the owner's PropertyChanged, MenuShown and MenuHidden
 * events. OnApplyTemplate finds each part and wires Click for Buttons or MouseLeftButtonUp for
 * other controls; every handler forwards to a call on the owner. Visibility of items and
 * separators is recomputed after each template application and on any owner property change. While
 * the owner's menu is open, the actions item is held in its MouseOver state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "PART_ExpandItem", Type = typeof (Control))]
	[TemplatePart(Name = "PART_CloseItem", Type = typeof (Control))]
	[TemplatePart(Name = "PART_HelpItem", Type = typeof (Control))]
	[TemplatePart(Name = "PART_ActionsItem", Type = typeof (Control))]
	[TemplatePart(Name = "PART_CollapseItem", Type = typeof (Control))]
	public class SilverpartActions : ContentControl, IDisposable
	{
		/// <summary>
		/// Identifies the IsStandalone dependency property
		/// </summary>
		public static readonly DependencyProperty IsStandaloneProperty =
			DependencyProperty.Register("IsStandalone", typeof(bool), typeof(SilverpartActions),
			new PropertyMetadata(false));

		/// <summary>
		/// Template parts; any may be null when the current template lacks it, and each use checks
		/// for that.
		/// </summary>
		private Control actionsItem;
		private Control helpItem;
		private Control collapseItem;
		private Control expandItem;
		private Control closeItem;

		/// <summary>
		/// Optional separators, looked up by name but not declared as template parts; their
		/// visibility is derived from the neighbouring items.
		/// </summary>
		private FrameworkElement actionItemSeparator;
		private FrameworkElement helpItemSeparator;
		private FrameworkElement collapseExpandItemSeparator;

		/// <summary>
		/// Owner whose state this control reflects and whose actions it triggers; null before
		/// assignment and after Dispose.
		/// </summary>
		private SilverPart silverPart;

		public bool IsStandalone
		{
			get { return (bool)GetValue(IsStandaloneProperty); }
			set { SetValue(IsStandaloneProperty, value); }
		}

		public SilverpartActions()
		{
			// Default style until SilverPart is assigned and picks a more specific key.
			ThemeManager.SetStyleKey(this, "SilverPartActions");
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Each part is unhooked from the old template before the lookup, using the same
			// Button-or-mouse choice used to hook it, so re-applying the template leaves no
			// handlers on discarded elements.
			if (actionsItem != null)
			{
				if (actionsItem is Button)
					(actionsItem as Button).Click -= OnActionsItemClick;
				else
					actionsItem.MouseLeftButtonUp -=
						OnActionsItemMouseLeftButtonUp;
			}

			actionsItem = GetTemplateChild("PART_ActionsItem") as Control;
			
			if (actionsItem != null)
			{
				if (actionsItem is Button)
					(actionsItem as Button).Click += OnActionsItemClick;
				else
					actionsItem.MouseLeftButtonUp +=
						OnActionsItemMouseLeftButtonUp;
			}

			actionItemSeparator = GetTemplateChild("PART_ActionsItem_Separator") as FrameworkElement;

			if (helpItem != null)
			{
				if (helpItem is Button)
					(helpItem as Button).Click -= OnHelpItemClick;
				else
					helpItem.MouseLeftButtonUp
						-= OnHelpItemMouseLeftButtonUp;
			}

			helpItem = GetTemplateChild("PART_HelpItem") as Control;

			if (helpItem != null)
			{
				if (helpItem is Button)
					(helpItem as Button).Click += OnHelpItemClick;
				else
					helpItem.MouseLeftButtonUp
						+= OnHelpItemMouseLeftButtonUp;
			}

			helpItemSeparator = GetTemplateChild("PART_HelpItem_Separator") as FrameworkElement;

			if (collapseItem != null)
			{
				if (collapseItem is Button)
					(collapseItem as Button).Click -= OnCollapseItemClick;
				else
					collapseItem.MouseLeftButtonUp
						-= OnCollapseItemMouseLeftButtonUp;
			}

			collapseItem = GetTemplateChild("PART_CollapseItem") as Control;

			if (collapseItem != null)
			{
				if (collapseItem is Button)
					(collapseItem as Button).Click += OnCollapseItemClick;
				else
					collapseItem.MouseLeftButtonUp
						+= OnCollapseItemMouseLeftButtonUp;
			}

			if (expandItem != null)
			{
				if (expandItem is Button)
					(expandItem as Button).Click -= OnExpandItemClick;
				else
					expandItem.MouseLeftButtonUp
						-= OnExpandItemMouseLeftButtonUp;
			}

			expandItem = GetTemplateChild("PART_ExpandItem") as Control;

			if (expandItem != null)
			{
				if (expandItem is Button)
					(expandItem as Button).Click += OnExpandItemClick;
				else
					expandItem.MouseLeftButtonUp
						+= OnExpandItemMouseLeftButtonUp;
			}

			collapseExpandItemSeparator = GetTemplateChild("PART_CollapseExpandItem_Separator") as FrameworkElement;

			if (closeItem != null)
			{
				if (closeItem is Button)
					(closeItem as Button).Click -= OnCloseItemClick;
				else
					closeItem.MouseLeftButtonUp
						-= OnCloseItemMouseLeftButtonUp;
			}

			closeItem = GetTemplateChild("PART_CloseItem") as Control;

			if (closeItem != null)
			{
				if (closeItem is Button)
					(closeItem as Button).Click += OnCloseItemClick;
				else
					closeItem.MouseLeftButtonUp
						+= OnCloseItemMouseLeftButtonUp;
			}

			// Runs last so that visibility is computed against the parts just found.
			UpdateElementsVisibility();
		}

		public SilverPart SilverPart
		{
			get { return silverPart; }
			set
			{
				// Detach from the previous owner so its events no longer update or drive this
				// control.
				if (silverPart != null)
				{

					silverPart.PropertyChanged -= OnSilverPartPropertyChanged;
					silverPart.MenuShown -= OnSilverPartMenuShown;
					silverPart.MenuHidden -= OnSilverPartMenuHidden;
				}

				silverPart = value;

				if (silverPart == null)
					return;

				// Standalone only when the owner shows no header and is not collapsed:
				// IsHeaderVisible false and IsCollapsed false give true; either being true gives
				// false.
				IsStandalone = !silverPart.IsHeaderVisible && !silverPart.IsCollapsed;

				string styleKey = "SilverPartActions";

				if (silverPart.ShowActionsAsIcons)
					styleKey = silverPart.ActionsIconsStyleKey;
				else
					styleKey = silverPart.ActionsMenuStyleKey;

				// In standalone mode the owner's key gets a suffix, so a key K becomes
				// K_Standalone.
				if (IsStandalone)
					styleKey += "_Standalone";

				ThemeManager.SetStyleKey(this, styleKey);

				// Applies the template for the new style right away so the parts match the chosen
				// key.
				ApplyTemplate();

				// Subscribed only after the style is set, and only for a non-null owner.
				silverPart.PropertyChanged += OnSilverPartPropertyChanged;
				silverPart.MenuShown += OnSilverPartMenuShown;
				silverPart.MenuHidden += OnSilverPartMenuHidden;
			}
		}

		/// <summary>
		/// Any owner property change, whatever its name, triggers a full refresh.
		/// </summary>
		private void OnSilverPartPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateElementsVisibility();
		}

		private void UpdateElementsVisibility()
		{
			if (silverPart == null)
				return;

			if (closeItem != null)
			{
				closeItem.Visibility = (silverPart.IsClosable
					? Visibility.Visible
					: Visibility.Collapsed);
			}

			// When collapsable, collapse shows only while expanded and expand only while
			// collapsed, so at most one of them is visible; neither shows when not collapsable.
			if (collapseItem != null)
			{
				collapseItem.Visibility = ((silverPart.IsCollapsable && !silverPart.IsCollapsed)
					? Visibility.Visible
					: Visibility.Collapsed);
			}

			if (expandItem != null)
			{
				expandItem.Visibility = ((silverPart.IsCollapsable && silverPart.IsCollapsed)
					? Visibility.Visible
					: Visibility.Collapsed);
			}

			// Separators read the item visibilities set just above, so this order matters. The
			// actions separator needs the actions item plus either no help/collapse/expand or a
			// visible close: actions with help and no close gives hidden; actions with close gives
			// shown; actions alone gives shown.
			if (actionItemSeparator != null)
			{
				bool isActionItemSeparatorVisible = IsPartVisible(actionsItem) &&
						((!IsPartVisible(helpItem) &&
						!IsPartVisible(collapseItem) &&
						!IsPartVisible(expandItem)) ||
						IsPartVisible(closeItem));
				actionItemSeparator.Visibility = isActionItemSeparatorVisible
					? Visibility.Visible
					: Visibility.Collapsed;
			}

			if (helpItemSeparator != null)
			{
				// Help with collapse and no close gives hidden; help with collapse and close gives
				// shown; help alone gives shown.
				bool isHelpItemSeparatorVisible = IsPartVisible(helpItem) &&
						((!IsPartVisible(collapseItem) &&
						!IsPartVisible(expandItem)) ||
						IsPartVisible(closeItem));
				helpItemSeparator.Visibility = isHelpItemSeparatorVisible
					? Visibility.Visible
					: Visibility.Collapsed;
			}

			if (collapseExpandItemSeparator != null)
			{
				// Shown only when collapse or expand is visible and close follows it.
				bool isCollapseExpandItemSeparatorVisible = (IsPartVisible(collapseItem) ||
						IsPartVisible(expandItem)) && IsPartVisible(closeItem);
				collapseExpandItemSeparator.Visibility = isCollapseExpandItemSeparatorVisible
					? Visibility.Visible
					: Visibility.Collapsed;
			}
		}

		/// <summary>
		/// A missing part counts as not visible, so the separator rules still hold when a template
		/// omits an item.
		/// </summary>
		private static bool IsPartVisible(Control part)
		{
			return part != null && part.Visibility == Visibility.Visible;
		}

		/// <summary>
		/// Each pair of handlers maps both hookup styles to the same action.
		/// </summary>
		private void OnActionsItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ShowActions();
		}

		private void OnActionsItemClick(object sender, RoutedEventArgs e)
		{
			ShowActions();
		}

		private void OnHelpItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ShowHelp();
		}

		private void OnHelpItemClick(object sender, RoutedEventArgs e)
		{
			ShowHelp();
		}

		private void OnCollapseItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Collapse();
		}

		private void OnCollapseItemClick(object sender, RoutedEventArgs e)
		{
			Collapse();
		}

		private void OnExpandItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Expand();
		}

		private void OnExpandItemClick(object sender, RoutedEventArgs e)
		{
			Expand();
		}

		private void OnCloseItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		private void OnCloseItemClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Pins the actions item in MouseOver and suspends its own pointer handling, so moving off
		/// the label while the menu is open does not reset it; MenuHidden undoes both. Has no
		/// effect unless the part is a SilverpartActionItem.
		/// </summary>
		private void OnSilverPartMenuShown(object sender, EventArgs e)
		{
			if (actionsItem is SilverpartActionItem)
			{
				(actionsItem as SilverpartActionItem).SuspendMouseEvents = true;
				VisualStateManager.GoToState(actionsItem, "MouseOver", false);
			}
		}

		private void OnSilverPartMenuHidden(object sender, EventArgs e)
		{
			if (actionsItem is SilverpartActionItem)
			{
				(actionsItem as SilverpartActionItem).SuspendMouseEvents = false;
				VisualStateManager.GoToState(actionsItem, "Normal", false);
			}
		}

		/// <summary>
		/// This and the commands below do nothing when no owner is assigned.
		/// </summary>
		private void ShowActions()
		{
            if (this.SilverPart != null)
            {
                this.SilverPart.ShowActionsMenu(actionsItem);
            }
		}

		private void ShowHelp()
		{
            if (this.SilverPart != null)
            {
                this.SilverPart.ShowHelp();
            }
		}

		/// <summary>
		/// Visibility is not refreshed here; it follows through the owner's PropertyChanged handler
		/// subscribed in the SilverPart setter.
		/// </summary>
		private void Collapse()
		{
            if (this.SilverPart != null)
            {
                this.SilverPart.IsCollapsed = true;
            }
		}

		private void Expand()
		{
            if (this.SilverPart != null)
            {
                this.SilverPart.IsCollapsed = false;
            }
		}

		private void Close()
		{
            if (this.SilverPart != null)
            {
                this.SilverPart.Close();
            }
		}

		#region IDisposable Members

		/// <summary>
		/// Set once Dispose has run, so later calls return at once.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Detaches from the owner's events and drops the reference.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
				return;

			if( silverPart != null )
			{
				silverPart.MenuShown -= OnSilverPartMenuShown;
				silverPart.MenuHidden -= OnSilverPartMenuHidden;
				silverPart.PropertyChanged -= OnSilverPartPropertyChanged;
			}

			silverPart = null;
			disposed = true;

			GC.SuppressFinalize(this);
		}
		#endregion
	}
}

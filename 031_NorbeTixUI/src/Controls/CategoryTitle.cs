/*
 * A content control that shows a category heading; releasing the left mouse button on the template
 * part named ExpandToggler flips its IsCollapsed flag. Each flip moves the control to the
 * Collapsed or Expanded visual state with transitions. Applying a template unhooks the previous
 * toggler before hooking the new one, and sets the state without transitions. Setting IsCollapsed
 * directly does not change the visual state, because the property has no change callback; the
 * state catches up only at the next click or template application.
 */
using System.Windows;
using NorbeTix.UI.Themes;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name=ExpandTogglerElementName, Type=typeof(FrameworkElement))]
	public class CategoryTitle : ContentControl
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
					"Title", typeof(string), typeof(CategoryTitle), new PropertyMetadata(null));
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly DependencyProperty IsCollapsableProperty = DependencyProperty.Register(
					"IsCollapsable", typeof(bool), typeof(CategoryTitle), new PropertyMetadata(false));
		public bool IsCollapsable
		{
			get { return (bool)GetValue(IsCollapsableProperty); }
			set { SetValue(IsCollapsableProperty, value); }
		}

		public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(
					"IsCollapsed", typeof(bool), typeof(CategoryTitle), new PropertyMetadata(false));
		public bool IsCollapsed
		{
			get { return (bool)GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		#region Implementation

		// Elements
		private const string ExpandTogglerElementName = "ExpandToggler";
		private FrameworkElement expandToggler;

		public CategoryTitle()
		{
			ThemeManager.SetStyleKey(this, "CategoryTitleStyle");
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (expandToggler != null)
				expandToggler.MouseLeftButtonUp -= OnExpandTogglerMouseLeftButtonUp;
			expandToggler = GetTemplateChild(ExpandTogglerElementName) as FrameworkElement;
			if (expandToggler != null)
				expandToggler.MouseLeftButtonUp += OnExpandTogglerMouseLeftButtonUp;

			this.UpdateVisualState(false);
		}

		private void OnExpandTogglerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.IsCollapsed = !this.IsCollapsed;
			this.UpdateVisualState(true);
		}

		private void UpdateVisualState(bool useTransitions)
		{
			// If the template defines no state by that name, GoToState returns false and nothing
			// changes.
			VisualStateManager.GoToState(this, IsCollapsed ? "Collapsed" : "Expanded", useTransitions);
		}

		#endregion
	}
}

/*
 * Switches a content control between the Normal and MouseOver visual states as the pointer enters
 * and leaves its ActionItemText template part. The switch is skipped while SuspendMouseEvents is
 * true, so an owner can hold a state in place, for example while a menu is open. Label is a
 * dependency property that also raises PropertyChanged when set through its wrapper.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls
{
	[TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
	[TemplatePart(Name = "ActionItemText", Type = typeof(TextBlock))]
	public class SilverpartActionItem : ContentControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Identifies the Label dependency property
		/// </summary>
		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(string), typeof(SilverpartActionItem),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// Template part whose pointer events drive the visual states; null when the template has
		/// no TextBlock named ActionItemText.
		/// </summary>
		private TextBlock actionItemLabel;

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set
			{
				SetValue(LabelProperty, value);
				OnPropertyChanged("Label");
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// When true, entering or leaving the label leaves the current visual state as it is, so a
		/// state set from outside stays in place.
		/// </summary>
		private bool suspendMouseEvents;

		public bool SuspendMouseEvents
		{
			get { return suspendMouseEvents; }
			set { suspendMouseEvents = value; }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Unhook the previous template's label before looking up the new one, so a re-applied
			// template does not leave the old element still switching states.
			if (actionItemLabel != null)
			{
				actionItemLabel.MouseEnter -= OnActionItemLabelMouseEnter;
				actionItemLabel.MouseLeave -= OnActionItemLabelMouseLeave;
			}

			actionItemLabel = GetTemplateChild("ActionItemText") as TextBlock;

			if (actionItemLabel != null)
			{
				actionItemLabel.MouseEnter += OnActionItemLabelMouseEnter;
				actionItemLabel.MouseLeave += OnActionItemLabelMouseLeave;
			}
		}

		private void OnActionItemLabelMouseLeave(object sender, MouseEventArgs e)
		{
			if (!SuspendMouseEvents)
				VisualStateManager.GoToState(this, "Normal", true);
		}

		private void OnActionItemLabelMouseEnter(object sender, MouseEventArgs e)
		{
			if (!SuspendMouseEvents)
				VisualStateManager.GoToState(this, "MouseOver", true);
		}
	}
}

/*
 * Switches between the Normal and MouseOver visual states as the pointer enters and leaves the
 * template's LayoutElement part, and raises PropertyChanged for IsMouseOver. OnApplyTemplate moves
 * the enter and leave handlers onto the current part and applies the state at once. The
 * IsMouseOver setter ignores repeated values and otherwise notifies and updates the state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using NorbeTix.UI;

namespace NorbeTix.UI.Controls {
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplatePart(Name = LayoutRootElementName, Type = typeof(FrameworkElement))]
    public class SilverContentControl : ContentControl, INotifyPropertyChanged {
        private const string CommonStatesGroupName = "CommonStates";
        private const string NormalState = "Normal";
        private const string MouseOverState = "MouseOver";
        private const string LayoutRootElementName = "LayoutElement";

        private FrameworkElement layoutRoot;
        private bool mouseOver = false;
        /// <summary>
        /// Starts empty so the first UpdateVisualState always differs and calls GoToState, even for
        /// Normal.
        /// </summary>
        private string lastVisualState = string.Empty;

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Removes handlers from the previous template's root so a replaced template stops
            // driving this control.
            if (layoutRoot != null) {
                layoutRoot.MouseEnter -= OnLayoutRootMouseEnter;
                layoutRoot.MouseLeave -= OnLayoutRootMouseLeave;
            }

            // A missing part, or one that is not a FrameworkElement, gives null, which leaves the
            // control in Normal with no hover tracking.
            layoutRoot = GetTemplateChild(LayoutRootElementName) as FrameworkElement;

            if (layoutRoot != null) {
                layoutRoot.MouseEnter += OnLayoutRootMouseEnter;
                layoutRoot.MouseLeave += OnLayoutRootMouseLeave;
            }

            UpdateVisualState();
        }

        private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e) {
            IsMouseOver = true;
        }

        private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e) {
            IsMouseOver = false;
        }

        public bool IsMouseOver {
            get { return mouseOver; }
            set {
                // Equal values return early. For example, two MouseEnter events in a row raise
                // PropertyChanged only once.
                if (mouseOver == value) return;
                mouseOver = value;
                OnPropertyChanged("IsMouseOver");
                UpdateVisualState();
            }
        }

        private void UpdateVisualState() {
            string newVisualState = IsMouseOver ? MouseOverState : NormalState;
            if (lastVisualState != newVisualState) {
                // The state name is stored before the animated transition runs, whatever GoToState
                // returns.
                VisualStateManager.GoToState(this, lastVisualState = newVisualState, true);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

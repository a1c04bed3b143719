/*
 * A content control that switches between the Normal, MouseOver and Active visual states. It
 * tracks the pointer over its template's Root element and an IsActive flag set from outside. Each
 * change goes through UpdateVisualState, where hovering takes priority over being active.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.DataGrid
{
    [TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Active", GroupName = "CommonStates")]
    public class SilverDataGridColumnActionIndicator : ContentControl
    {
        private FrameworkElement root;

        private bool isActive;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers are removed from the previous Root before the new one is looked up.
            // Reapplying a template therefore leaves no handlers on the old element and does not
            // attach them twice.
            if(root != null)
            {
                root.MouseEnter -= OnRootMouseEnter;
                root.MouseLeave -= OnRootMouseLeave;
            }

            root = GetTemplateChild("Root") as FrameworkElement;

            if(root != null)
            {
                root.MouseEnter += OnRootMouseEnter;
                root.MouseLeave += OnRootMouseLeave;
            }

            // Applies the state for the current flags to the newly applied template.
            UpdateVisualState();
        }

        #region Public Properties

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                UpdateVisualState();
            }
        }

        #endregion

        #region IsMouseOver

        private bool isMouseOver;
        public bool IsMouseOver
        {
            get { return isMouseOver; }
            // Public, so the hover state can also be set from outside. The next MouseEnter or
            // MouseLeave on Root overwrites it.
            set { isMouseOver = value; UpdateVisualState(); }
        }
        #endregion

        #region Event Handlers

        private void OnRootMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
        }

        private void OnRootMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: hovering while active shows MouseOver. Leaving returns to Active, because
        /// isActive keeps its value.
        /// </summary>
        private void UpdateVisualState()
        {
            if(isMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
            else if(isActive)
            {
                VisualStateManager.GoToState(this, "Active", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }

        #endregion
    }
}

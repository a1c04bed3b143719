/*
 * Themed title inside a header view that takes its style key from ThemeManager, finds its
 * btnRemove template part and switches between MouseOver and Normal visual states on hover. Its
 * remove button is shown or hidden by the enclosing HeaderInfoView, not by this control's own
 * hover.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
    public class HeaderTitle : ContentControl
    {
        public HeaderTitle()
        {
            ThemeManager.SetStyleKey(this, "MatrixHeaderTitle");
        }

        Button btnRemove = null;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.btnRemove = GetTemplateChild("btnRemove") as Button;
        }

        bool isMouseOver = false;
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            this.isMouseOver = true;
            this.UpdateVisualState();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.isMouseOver = false;
            this.UpdateVisualState();
        }


        /// <summary>
        /// Hides only through opacity, so the button keeps its layout space. Does nothing until the
        /// template has supplied btnRemove.
        /// </summary>
        public void ToggleRemoveButtonVisibility(bool isVisible)
        {
            if (this.btnRemove != null)
            {
                this.btnRemove.Opacity = isVisible ? 1 : 0;
            }
        }

        private void UpdateVisualState()
        {
           
            string stateName = isMouseOver ? "MouseOver" : "Normal";
            VisualStateManager.GoToState(this, stateName, true);
        }


    }
}

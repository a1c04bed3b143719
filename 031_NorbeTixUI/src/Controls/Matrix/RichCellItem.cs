/*
 * Switches the control between the "MouseOver" and "Normal" visual states. It keeps the hover look
 * while the pointer is over it or its menu is flagged visible. The mouse handlers and the
 * IsMenuVisible setter each set a flag and then re-evaluate the state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.Matrix
{
    public class RichCellItem : Control
    {
        public bool IsMenuVisible
        {
            get
            {
                return isMenuVisible;
            }
            set
            {
                isMenuVisible = value;
                UpdateVisualState();
            }
        }

        private bool isMouseOver;
        private bool isMenuVisible;

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseOver = true;
            UpdateVisualState();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            // Either flag holds the hover state, so leaving while the menu is open keeps it.
            if (isMouseOver || isMenuVisible )
                VisualStateManager.GoToState(this, "MouseOver", true);
            else
                VisualStateManager.GoToState(this, "Normal", true);
        }
    }
}

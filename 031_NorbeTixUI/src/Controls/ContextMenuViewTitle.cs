/*
 * A templated title bar control that exposes title text, a close-button flag and corner settings
 * as dependency properties. It also connects an optional close action to a template part named
 * CloseButton. The action can be assigned before or after the template is applied, because both
 * the CloseAction setter and OnApplyTemplate call UpdateCloseAction. That method does nothing
 * until the button has been found.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;


namespace NorbeTix.UI.Controls
{
    public class ContextMenuViewTitle : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",typeof(string),typeof(ContextMenuViewTitle), new PropertyMetadata(null));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty HasCloseButtonProperty = DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(ContextMenuViewTitle), new PropertyMetadata(false));
        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        public static readonly DependencyProperty TitleCornersProperty = DependencyProperty.Register("TitleCorners", typeof(Corners), typeof(ContextMenuViewTitle), new PropertyMetadata(Corners.None));
        public Corners TitleCorners
        {
            get { return (Corners)GetValue(TitleCornersProperty); }
            set { SetValue(TitleCornersProperty, value); }
        }

        private Button closeButton;

        private Action closeAction;
        /// <summary>
        /// When the template is already applied, setting the action re-wires the button at once.
        /// Assigning null clears the button's command.
        /// </summary>
        public Action CloseAction { get { return closeAction; } set { closeAction = value; UpdateCloseAction(); } }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Button named CloseButton, closeButton stays null and no
            // command is ever attached.
            closeButton = GetTemplateChild("CloseButton") as Button;
            UpdateCloseAction();
        }

        private void UpdateCloseAction()
        {
            if(closeButton == null) return;
            // Each change builds a new DelegateCommand around the current action, so any earlier
            // command on the button is replaced.
            if(CloseAction != null)
                closeButton.Command = new DelegateCommand(
                                                args =>
                                                    {
                                                        CloseAction();
                                                    });
            else
                closeButton.Command = null;
        }
    }
}

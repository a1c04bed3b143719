/*
 * Shows a templated notification that raises Close when its close button is clicked or when its
 * timeout elapses. Start arms the timer with NotificationTimeout, and a zero timeout never starts
 * it. Hovering the control root pauses the timer and leaving it restarts it. The description is
 * loaded from XML into a rich text part. When actions exist, a click on the control opens a
 * context menu placed relative to the title. While that menu is shown, a timer tick does not close
 * the notification. Hiding the menu starts the timer again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "ControlRoot", Type = typeof(FrameworkElement))]
    public class NotificationItem : ContentControl
    {
        ButtonBase closeButon;
        FrameworkElement contentElement;
        RichTextBox richTextArea;
        TextBlock txtTitle;
        string description;
        ContextMenuItem[] actions;
        ContextMenuView menu;
        DispatcherTimer closeTimer;

        public NotificationItem()
        {
            ThemeManager.SetStyleKey(this, "NotificationItem");
            // The timer gets no interval here; Start copies NotificationTimeout into it.
            closeTimer = new System.Windows.Threading.DispatcherTimer();
            closeTimer.Tick += new EventHandler(OnCloseTimerTick);
        }

        public TimeSpan NotificationTimeout
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                // Before the template is applied richTextArea is null, so nothing loads yet;
                // OnApplyTemplate loads the stored text later.
                UpdateDescription();
            }
        }

        public string ImageUri
        {
            get;
            set;
        }

        public ContextMenuItem[] Actions
        {
            get
            {
                return actions;
            }
            set
            {
                actions = value;
                // As with Description, this takes effect now only if the title part exists;
                // otherwise OnApplyTemplate applies it.
                UpdateActions();
            }
        }

        event RoutedEventHandler closed;
        public event RoutedEventHandler Close
        {
            add { closed += value; }
            remove { closed -= value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers leave the previous template parts before the new ones are looked up, so a
            // reapplied template leaves no handlers on discarded elements.
            if (closeButon != null) closeButon.Click -= OnButtonCloseClick;
            closeButon = GetTemplateChild("PART_CloseButton") as ButtonBase;
            if (closeButon != null) closeButon.Click += OnButtonCloseClick;

            if (contentElement != null)
            {
                contentElement.MouseEnter -= OnContentElementMouseEnter;
                contentElement.MouseLeave -= OnContentElementMouseLeave;
            }
            contentElement = GetTemplateChild("ControlRoot") as FrameworkElement;
            if (contentElement != null)
            {
                contentElement.MouseEnter += OnContentElementMouseEnter;
                contentElement.MouseLeave += OnContentElementMouseLeave;
            }

            richTextArea = GetTemplateChild("PART_Description") as RichTextBox;
            txtTitle = GetTemplateChild("PART_Title") as TextBlock;

            // The description area does not take mouse hits, so clicks over it reach the elements
            // beneath it.
            richTextArea.IsHitTestVisible = false;

            // This applies Description and Actions values that were set before the template parts
            // existed.
            UpdateDescription();
            UpdateActions();
        }

        private void OnContentElementMouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
            closeTimer.Stop();
        }

        private void OnContentElementMouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
            // A stopped DispatcherTimer starts a new full interval when started, so leaving
            // restarts the countdown from the beginning.
            closeTimer.Start();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            closeTimer.Stop();
            // Stopping the timer first keeps a later tick from raising Close a second time.
            if (closed != null) closed(this, e);
        }

        internal void Start()
        {
            closeTimer.Interval = NotificationTimeout;
            if (NotificationTimeout != TimeSpan.Zero) closeTimer.Start();
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            // Each tick is handled once. If the menu is open, Close is skipped, and
            // OnContextMenuHidden restarts the timer.
            closeTimer.Stop();
            if (menu == null || !menu.IsShown)
            {
                if (closed != null) closed(this, new RoutedEventArgs());
            }
        }

        private void UpdateDescription()
        {
            if (richTextArea != null)
            {
                // The description string is parsed as XML into the rich text blocks.
                RichAreaUtils.LoadBlockCollectionFromXml(richTextArea, description);
            }
        }

        private void UpdateActions()
        {
            MouseButtonEventHandler handler = null;
            if (txtTitle != null)
            {
                // With no actions nothing is attached, and the cursor and click behaviour stay
                // unchanged.
                if (actions == null || actions.Length == 0) return;
                this.Cursor = Cursors.Hand;
                if (handler == null) handler = (sender, e) =>
                {
                    // Each click stops the timer and builds a new menu from the current actions,
                    // so the notification stays open while the menu is used.
                    closeTimer.Stop();
                    GlobalRelativePoint target = GlobalRelativePoint.Create(txtTitle, 0, double.NaN, double.NaN, double.NaN);
                    // The hidden handler is removed from the previous menu before it is replaced,
                    // so only the newest menu can clear the field.
                    if (menu != null) menu.MenuHidden -= OnContextMenuHidden;
                    menu = new ContextMenuView(actions);
                    menu.HorizontalAlignment = HorizontalAlignment.Right;
                    menu.VerticalAlignment = VerticalAlignment.Top;
                    menu.HasRightConnector = true;
                    menu.StickTo = target;
                    menu.HasTitle = false;
                    menu.HasCloseButton = false;
                    menu.Highlighted = false;
                    menu.HasIcons = false;
                    menu.AutoHideMenu = true;
                    menu.AutoCloseMenu = true;
                    menu.MenuHidden += OnContextMenuHidden;
                    menu.Show();
                };
                this.MouseLeftButtonUp += handler;
            }
        }

        private void OnContextMenuHidden(object sender, EventArgs e)
        {
            if (menu != null)
            {
                // Clearing menu lets the next timer tick raise Close again.
                menu.MenuHidden -= OnContextMenuHidden;
                menu = null;
                closeTimer.Start();
            }
        }
    }
}

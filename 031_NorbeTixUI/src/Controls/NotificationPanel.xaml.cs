/*
 * Hosts notification items in LayoutRoot. Before starting each item, the panel gives it a top
 * margin, a close timeout and a close handler. The timeout comes from the portal settings service
 * and is refreshed whenever a PortalSettingsChanged message arrives on the notification bus. When
 * an item closes, NotificationItemClose subscribers may set Handled to keep it; otherwise the
 * panel removes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Controls
{
	public class NotificationEventArgs : RoutedEventArgs
	{
		public NotificationItem Item { get; set; }
		public bool Handled { get; set; }
	}

    public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);

    public partial class NotificationPanel : ContentControl
    {
        public TimeSpan NotificationCloseTimeout { get; set; }
        public NotificationPanel()
        {
            UpdateNotificationTimeout();
            // The timeout is already set before InitializeComponent runs, and this listener keeps
            // it current for items added later.
            NotificationBusUtils.AddListener<PortalSettingsChanged>(this, KnownNotificationBuses.SilverdarkNotificationBus, OnPortalSettingsChanged);
            InitializeComponent();           
        }

        public void AddNotification(NotificationItem Item)
        {
            Item.Margin = new Thickness(0, 4, 0, 0);
            Item.Close += Item_Close;
            // The TimeSpan is copied here, so a later settings change does not alter the timeout
            // of items already shown.
            Item.NotificationTimeout = this.NotificationCloseTimeout;
            Item.HorizontalAlignment= HorizontalAlignment.Stretch;            
            this.LayoutRoot.Children.Add(Item);
            Item.Start();
        }

        void Item_Close(object sender, RoutedEventArgs e)
        {
            NotificationEventArgs args = new NotificationEventArgs();
            args.Item = (NotificationItem)sender;
            if(NotificationItemClose != null)
                NotificationItemClose(this, args);
            // A subscriber that sets Handled takes over removal, and the item then stays in
            // LayoutRoot.
            if (!args.Handled)
                this.LayoutRoot.Children.Remove((NotificationItem) sender);
        }

        private void OnPortalSettingsChanged(PortalSettingsChanged message)
        {
            UpdateNotificationTimeout();
        }
        
        private void UpdateNotificationTimeout()
        {
            // Five seconds is used when the settings service returns null.
            TimeSpan timeout = TimeSpan.FromSeconds(5);

            var portalSettings = LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo();
            if(portalSettings != null)
                timeout = portalSettings.NotificationTimeout;
            this.NotificationCloseTimeout = timeout;
        }

        public event NotificationEventHandler NotificationItemClose;

    }
}

/*
 * Items control that reports a left-button release on any generated item container through the
 * CalendarItemAction callback. The click handler is attached on the container's first Loaded
 * event, after which the Loaded handler detaches itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Calendar;
using NorbeTix.UI.Actions;

namespace NorbeTix.UI.Controls.CalendarViews
{
    public class CalendarItemsControl : ItemsControl
    {
        /// <summary>
        /// Public field set by the owning view; while it is null, clicks are ignored. The argument
        /// passed is the clicked container.
        /// </summary>
        public Action<FrameworkElement> CalendarItemAction;


        protected override DependencyObject GetContainerForItemOverride()
        {
            FrameworkElement element = (FrameworkElement)base.GetContainerForItemOverride();
            element.Loaded += OnContainerLoaded;
            return element;
        }

        private void OnContainerLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement container = sender as FrameworkElement;
            container.Loaded -= OnContainerLoaded;
            container.MouseLeftButtonUp += OnContainerMouseLeftButtonUp;
        }

        private void OnContainerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CalendarItemAction != null)
                this.CalendarItemAction(sender as FrameworkElement);
        }
    }
}

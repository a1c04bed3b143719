/*
 * List box whose generated item containers react to a left-button release. On that release, the
 * list looks up its nearest CompactDayView ancestor and passes it the clicked container. The click
 * handler is attached on each container's first Loaded event, and the Loaded handler then detaches
 * itself, so a container that loads again gets no second click subscription.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Calendar;
using NorbeTix.UI.Actions;
using System.Linq;

namespace NorbeTix.UI.Controls.CalendarViews
{
    public class CalendarItemList : ListBox
    {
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

        // Lets the enclosing CompactDayView show the actions of the clicked item.
        private void OnContainerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // When no CompactDayView sits above the list in the visual tree, the click does
            // nothing.
            CompactDayView dayView = this.GetVisualAncestors().OfType<CompactDayView>().FirstOrDefault();
            if (dayView != null)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element != null)
                    dayView.ShowCalendarItemActions(element);
            }
        }
    }
}

/*
 * Hooks each generated row's combo box so a choice made there is copied into the row's
 * ChartFieldModel. A one-shot Loaded handler finds the descendant named ComboField once the
 * container's visual tree exists. The selection handler then assigns the combo's selection to the
 * model's SelectedItem, which updates the field and marks the model dirty.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartSeriesListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            FrameworkElement result = (FrameworkElement)base.GetContainerForItemOverride();
            // The container's visual tree is not built yet at this point, so the combo lookup
            // waits for Loaded.
            result.Loaded += this.OnContainerLoaded;

            return result;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
        }

        private void OnContainerLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement c = sender as FrameworkElement;
            // Detached at once so the search runs a single time per container.
            c.Loaded -= this.OnContainerLoaded;
            SilverComboBox combo = c.GetVisualDescendants().FirstOrDefault(obj => (obj is SilverComboBox) && ((FrameworkElement)obj).Name == "ComboField") as SilverComboBox;
            if (combo != null)
            {
                // Removing before adding leaves a single subscription if the same combo is found
                // again.
                combo.SelectionChanged -= this.OnComboSelectionChanged;
                combo.SelectionChanged += this.OnComboSelectionChanged;
            }
        }
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SilverComboBox combo = sender as SilverComboBox;
            if (sender == null) return;
            // The combo's DataContext must be the row's ChartFieldModel for this cast to succeed.
            ChartFieldModel selectedItem = (ChartFieldModel)combo.DataContext;
            // A null selection is ignored so the field is not overwritten with nothing.
            if (selectedItem != null && combo.SelectedItem != null)
            {
                selectedItem.SelectedItem = combo.SelectedItem;
            }
        }
    }
}

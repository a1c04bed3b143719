/*
 * Shows the owner combo box's items in a templated list box and writes the chosen item back to the
 * owner. OnApplyTemplate finds PART_ListBox, copies ItemsSource and DisplayMemberPath from Owner
 * through BindData, and records the owner's current selection as the cancel point. Mouse release
 * or Enter commits the list selection, Escape restores the recorded one, and Tab leaves the
 * owner's selection as it is. Each path closes through the owner's IClosable and returns focus to
 * the owner. BindData reads Owner directly, so Owner is expected to be set before the template is
 * applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;

namespace NorbeTix.UI.Controls {
    public class SilverComboDialog : ContentControl {
        /// <summary>
        /// Holds the owner's selection from the last bind or refresh. Escape restores it, so moving
        /// through the list changes nothing on the owner until a commit.
        /// </summary>
        private object originalSelection;
        internal ListBox listBox;
        private SilverComboBox asp;

        internal SilverComboBox Owner {
            get => asp;
            set => asp = value;
        }

        public override void OnApplyTemplate()
        {
            // Detaches handlers from a previous template's list box so that it stops calling into
            // this dialog.
            if (listBox != null) {
                listBox.Loaded -= OnListBoxLoaded;
                listBox.MouseLeftButtonUp -= OnListBoxMouseLeftButtonUp;
                listBox.KeyUp -= OnListBoxKeyUp;
                listBox.KeyDown -= OnListBoxKeyDown;
            }
            // A hard cast: a part of another type throws, while a missing part gives null and
            // skips the wiring.
            listBox = (ListBox)GetTemplateChild("PART_ListBox");
            if (listBox != null) {
                BindData();
                listBox.Loaded += OnListBoxLoaded;
                listBox.MouseLeftButtonUp += OnListBoxMouseLeftButtonUp;
                listBox.KeyUp += OnListBoxKeyUp;
                listBox.KeyDown += OnListBoxKeyDown;
            }
        }

        private void OnListBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so the selected item is scrolled into view only on the first load.
            listBox.Loaded -= OnListBoxLoaded;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }

        private void OnListBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CommitSelection();
        }

        private void OnListBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) {
                CommitSelection();
            }

            // Marked handled so Escape does not bubble further.
            if (e.Key == Key.Escape) {
                CancelSelection();
                e.Handled = true;
            }
        }

        private void OnListBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Closes without committing or restoring, so the owner keeps its current selection.
            if (e.Key == Key.Tab) {
                if (Owner != null)
                    ((IClosable)Owner).Close();
                Owner.Focus();
            }
        }

        public void RefreshData()
        {
            if (Owner == null)
                return;
            BindData();
        }

        public void RefreshSelection()
        {
            if (Owner == null)
                return;
            if (listBox == null)
                return;
            // One assignment sets both the list selection and the cancel point.
            listBox.SelectedItem = originalSelection = Owner.SelectedItem;
        }

        private void BindData()
        {
            if (listBox == null)
                return;
            listBox.ItemsSource = Owner.ItemsSource;
            listBox.DisplayMemberPath = Owner.DisplayMemberPath;
            // Runs after ItemsSource is replaced so the item is looked up among the new items.
            RefreshSelection();
        }

        private void CommitSelection()
        {
            Owner.SelectedItem = listBox.SelectedItem;
            if (Owner != null)
                ((IClosable)Owner).Close();
            Owner.Focus();
        }

        private void CancelSelection()
        {
            Owner.SelectedItem = originalSelection;
            if (Owner != null)
                ((IClosable)Owner).Close();
            Owner.Focus();
        }
    }
}

// Stand-in for the Silverlight Toolkit's SelectorSelectionAdapter: the keyboard moves the selection of a WPF Selector
namespace System.Windows.Controls
{
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class SelectorSelectionAdapter
    {
        private readonly Selector selector;

        public SelectorSelectionAdapter(Selector selector)
        {
            this.selector = selector;
        }

        /// <summary>
        /// Down selects the next item (the first after none), Up the previous one (the last after
        /// none), Escape clears the selection.
        /// </summary>
        public void HandleKeyDown(KeyEventArgs e)
        {
            int count = selector.Items.Count;
            switch (e.Key)
            {
                case Key.Down:
                    if (count > 0)
                        selector.SelectedIndex = selector.SelectedIndex + 1 >= count ? -1 : selector.SelectedIndex + 1;
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (count > 0)
                        selector.SelectedIndex = selector.SelectedIndex < 0 ? count - 1 : selector.SelectedIndex - 1;
                    e.Handled = true;
                    break;
                case Key.Escape:
                    selector.SelectedIndex = -1;
                    e.Handled = true;
                    break;
            }
        }
    }
}

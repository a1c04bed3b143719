/*
 * A bound grid column that shows each row as a check box bound to the column's Binding. The box is
 * centred, top-aligned and does not take clicks. Sorting, resizing, reordering and grouping are
 * turned off for the column.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.DataGrid
{
    public class SelectorColumn : DataGridBoundColumn
    {
        public SelectorColumn()
            : base()
        {
            CanUserSort = false;
            CanUserResize = false;
            CanUserReorder = false;
            // When sort out the duplication row issue, the group would not be visibal
            CanUserGroup = false;
        }

        private bool canUserGroup;
        /// <summary>
        /// A plain CLR property that only stores its value; nothing in this class reacts to it.
        /// </summary>
        public bool CanUserGroup
        {
            get { return canUserGroup; }
            set { canUserGroup = value; }
        }

        /// <summary>
        /// Returns null, so this column supplies no editing element.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return null;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            return null;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var checkBox = new CheckBox();
            ThemeManager.SetStyleKey(checkBox, "CheckBox");
            checkBox.IsThreeState = false;
            // The CheckBox's Tag holds the row's data item.
            checkBox.Tag = dataItem; // The Tag on the element is how the element maps back to the "row" in the DataGrid
            checkBox.VerticalAlignment = VerticalAlignment.Top;
            checkBox.HorizontalAlignment = HorizontalAlignment.Center;
            // Hit testing is off, so clicks pass through the box and it only displays the bound
            // value.
            checkBox.IsHitTestVisible = false;
            checkBox.ClickMode = ClickMode.Press;
            checkBox.Margin = new Thickness(0, 3, 0, 0);
            // Skipped only in the designer when no Binding is set. In every other case the
            // IsChecked binding is applied.
            if(Binding != null || !DesignerProperties.GetIsInDesignMode(checkBox))
            {
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, Binding);
            }

            cell.VerticalContentAlignment = VerticalAlignment.Top;
            cell.HorizontalAlignment = HorizontalAlignment.Center;
            return checkBox;
        }
    }
}

// The data grid whose column headers hold SilverDataGridColumnActions, written from that caller
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.DataGrid
{
    /// <summary>
    /// A data grid whose rows are sorted, grouped and filtered by column through the view of its
    /// items; a column is named by its binding path. Its SelectorColumn selects the rows.
    /// </summary>
    public class SilverGridView : System.Windows.Controls.DataGrid
    {
        private readonly Dictionary<DataGridColumn, FilterDescription> filters = new Dictionary<DataGridColumn, FilterDescription>();

        public SilverGridView()
        {
            this.SelectionChanged += (sender, e) =>
            {
                if (this.GridSelectionChanged != null)
                    this.GridSelectionChanged(this, EventArgs.Empty);
            };
        }

        public event EventHandler GridSelectionChanged;
        public event EventHandler FilterChanged;
        public event EventHandler<ColumnsChangedEventArgs> ColumnsSettingsChanged;

        /// <summary>
        /// Run after a header changes the sorting, grouping or filters.
        /// </summary>
        public Action RefreshCallback { get; set; }

        /// <summary>
        /// Edits a column (the header's Edit action); without it the columns cannot be edited.
        /// </summary>
        public Action<DataGridColumn> ColumnEditor { get; set; }

        /// <summary>
        /// Set while a header is pressed or resized.
        /// </summary>
        public bool MouseOperationInProgress { get; set; }

        /// <summary>
        /// Set while saved settings are applied, so that headers ignore the changes it raises.
        /// </summary>
        public bool IsApplyingSettings { get; set; }

        public int GridItemCount
        {
            get { return this.Items.Count; }
        }

        public bool ProvidesRowSelection(DataGridColumn column)
        {
            return column is SelectorColumn;
        }

        public bool CanSort(DataGridColumn column)
        {
            return column.CanUserSort && column.GetPathFromBinding() != null;
        }

        public bool CanGroup(DataGridColumn column)
        {
            SelectorColumn selector = column as SelectorColumn;
            return (selector == null || selector.CanUserGroup) && column.GetPathFromBinding() != null;
        }

        public bool CanFilter(DataGridColumn column)
        {
            return !(column is SelectorColumn) && column.GetPathFromBinding() != null;
        }

        public bool CanEdit(DataGridColumn column)
        {
            return this.ColumnEditor != null;
        }

        public void EditColumn(DataGridColumn column)
        {
            if (this.ColumnEditor != null)
                this.ColumnEditor(column);
        }

        public void DeleteColumn(DataGridColumn column)
        {
            this.RemoveSorting(column);
            this.RemoveGrouping(column);
            if (this.filters.Remove(column))
                this.ApplyFilters();
            this.Columns.Remove(column);
            this.RaiseGridSettingsChanged();
        }

        #region Sorting

        /// <summary>
        /// The sorted columns, the primary sort first.
        /// </summary>
        public DataGridColumn[] SortByColumns
        {
            get
            {
                return this.Items.SortDescriptions
                    .Select(sort => this.Columns.FirstOrDefault(column => column.GetPathFromBinding() == sort.PropertyName))
                    .Where(column => column != null).ToArray();
            }
        }

        public bool IsSortedByColumn(DataGridColumn column)
        {
            return this.FindSorting(column) >= 0;
        }

        public SortOrder GetColumnSortMode(DataGridColumn column)
        {
            int index = this.FindSorting(column);
            if (index < 0)
                return SortOrder.None;
            return this.Items.SortDescriptions[index].Direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
        }

        /// <summary>
        /// Adds the column to the sorting, ascending; a second call makes it descending, a third
        /// takes it out.
        /// </summary>
        public void ToggleSorting(DataGridColumn column)
        {
            int index = this.FindSorting(column);
            if (index < 0)
            {
                this.Items.SortDescriptions.Add(new SortDescription(column.GetPathFromBinding(), ListSortDirection.Ascending));
                column.SortDirection = ListSortDirection.Ascending;
            }
            else if (this.Items.SortDescriptions[index].Direction == ListSortDirection.Ascending)
            {
                this.Items.SortDescriptions[index] = new SortDescription(column.GetPathFromBinding(), ListSortDirection.Descending);
                column.SortDirection = ListSortDirection.Descending;
            }
            else
                this.RemoveSorting(column);
        }

        /// <summary>
        /// Clears the sorting and sorts by the column alone, ascending.
        /// </summary>
        public void SortOnlyBy(DataGridColumn column)
        {
            foreach (DataGridColumn sorted in this.Columns)
                sorted.SortDirection = null;
            this.Items.SortDescriptions.Clear();
            this.ToggleSorting(column);
        }

        private int FindSorting(DataGridColumn column)
        {
            string path = column.GetPathFromBinding();
            for (int i = 0; i < this.Items.SortDescriptions.Count; i++)
                if (this.Items.SortDescriptions[i].PropertyName == path)
                    return i;
            return -1;
        }

        private void RemoveSorting(DataGridColumn column)
        {
            int index = this.FindSorting(column);
            if (index >= 0)
                this.Items.SortDescriptions.RemoveAt(index);
            column.SortDirection = null;
        }

        #endregion

        #region Grouping

        public bool IsGroupedByColumn(DataGridColumn column)
        {
            return this.FindGrouping(column) != null;
        }

        public void ToggleGrouping(DataGridColumn column)
        {
            if (this.IsGroupedByColumn(column))
                this.RemoveGrouping(column);
            else
                this.Items.GroupDescriptions.Add(new FormattedPropertyGroupDescriptor(column.GetPathFromBinding(), column.GetFormattingFromBinding(), column.GetCultureFromBinding()));
        }

        private PropertyGroupDescription FindGrouping(DataGridColumn column)
        {
            string path = column.GetPathFromBinding();
            return this.Items.GroupDescriptions.OfType<PropertyGroupDescription>().FirstOrDefault(group => group.PropertyName == path);
        }

        private void RemoveGrouping(DataGridColumn column)
        {
            PropertyGroupDescription group = this.FindGrouping(column);
            if (group != null)
                this.Items.GroupDescriptions.Remove(group);
        }

        #endregion

        #region Filtering

        public bool IsFilteredByColumn(DataGridColumn column)
        {
            return this.filters.ContainsKey(column);
        }

        /// <summary>
        /// Null when the column is not filtered.
        /// </summary>
        public string GetColumnFilterText(DataGridColumn column)
        {
            FilterDescription filter;
            return this.filters.TryGetValue(column, out filter) ? filter.PropertyValue : null;
        }

        /// <summary>
        /// Shows only the rows whose value in the column holds the text (see FilterDescription).
        /// </summary>
        public void SetFilter(DataGridColumn column, string text)
        {
            this.filters[column] = new FilterDescription(column.GetPathFromBinding(), text, column.GetFormattingFromBinding());
            this.ApplyFilters();
        }

        public void RemoveFilter(DataGridColumn column)
        {
            if (this.filters.Remove(column))
                this.ApplyFilters();
        }

        private void ApplyFilters()
        {
            FilterDescription[] applied = this.filters.Values.ToArray();
            this.Items.Filter = applied.Length == 0 ? null : (Predicate<object>)(item => applied.All(filter => filter.Applies(item)));
            if (this.FilterChanged != null)
                this.FilterChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Selection and settings

        public void SelectNone()
        {
            this.UnselectAll();
        }

        public void ResetSelection()
        {
            this.UnselectAll();
        }

        public void OnColumnWidthChanged(DataGridColumn column)
        {
            this.RaiseColumnsSettingsChanged(new[] { column.GetPathFromBinding() });
        }

        /// <summary>
        /// Tells every column's header that the grid's settings changed.
        /// </summary>
        public void RaiseGridSettingsChanged()
        {
            this.RaiseColumnsSettingsChanged(this.Columns.Select(column => column.GetPathFromBinding()).Where(path => path != null).ToArray());
        }

        private void RaiseColumnsSettingsChanged(IEnumerable<string> changedColumns)
        {
            if (this.ColumnsSettingsChanged != null)
                this.ColumnsSettingsChanged(this, new ColumnsChangedEventArgs(changedColumns));
        }

        #endregion
    }
}

/*
 * Enumerations for report view tests, covering chart types, grid actions, legend position, preview
 * panel, row icons and size modes. Also declares an interface that reads rows of a report view,
 * selects them and waits on their state.
 */
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public enum ChartTypes
    {
        Areas,
        Bars,
        Bubbles,
        Columns,
        Dots,
        Lines,
        Pies,
        Rings,
        StackedBars,
        MixedBars,
        SimpleBars,
        WinLossBars,
        Bullets
    }

    public enum GridViewAction
    {
        sorting,
        filtering,
        grouping,
        editColumn,
        deleteColumn
    }

    public interface IRowsValueProvider
    {
        int NumberOfRows { get; }
        bool RowHasValue(int rowIndex, string rowValue, int timeOut = 2);
        string GetRowValues(int rowIndex);
        bool NumberOfRowsWithWait(int expectedRowCount);
        bool IsViewLoaded();
        /// <summary>
        /// Rows are selected and context-clicked by row id, but read by row index.
        /// </summary>
        void SelectRowById(string rowId);
        void ContextClickOnRow(string rowId);
        /// <summary>
        /// Timeouts come in different forms: a TimeSpan here, int seconds with a default of 10 in
        /// HasNoDataWithWait, and an int default of 2 in RowHasValue.
        /// </summary>
        bool HasRowSelectedWithWait(string rowId, TimeSpan timeout);
        bool HasNoDataWithWait(int timeoutInSeconds = 10);
    }

    public enum LegendPosition
    {
        North,
        South,
        East,
        West,
        Off
    }

    public enum PreviewPanelMode
    {
        InLine,
        OutSide,
        ToolTip,
        RightSide,
        None
    }

    public enum RowIconType
    {
        Circle,
        GhostCircle,
        Image,
        None
    }

    public enum SizeMode
    {
        AutoSize,
        Stretch,
        Minimum,
        Value
    }
}

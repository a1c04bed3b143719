/*
 * Arranges the rows of a report's data view as a tree for a hierarchical display. The constructor
 * finds which data columns hold each row's own id and its parent's id, indexes the rows by both,
 * and fixes the list of top-level rows once; later calls only read these indexes. Top-level rows
 * are served whole or a page at a time, and children are served on demand by parent id.
 * ReportHelper builds each returned row, and GetFormattedRow then sets its leaf and expanded
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.Comunication;

public class HierarchicalViewDataProvider
{
    /// <summary>
    /// Row per child id string; when several rows share an id, the last one read wins, so only that
    /// row can become top-level.
    /// </summary>
    private readonly Dictionary<string, DataRow> childRowsLookup = new Dictionary<string, DataRow>();

    private readonly ILookup<string, DataRow> parentRowsLookup;

    /// <summary>
    /// Incremented for every row built, across all calls on this instance, so each produced row
    /// gets a distinct key.
    /// </summary>
    private int key;

    private IEnumerable<DataRow> topLevelParents;

    public HierarchicalViewDataProvider(ReportViewContext context, DataView view, bool exposeActions)
    {
        ReportViewContext = context;
        Report            = context.ReportDefinition;
        ExposeActions     = exposeActions;

        // Maps the report's configured parent field to the name of its data column; stays null
        // when no report column uses that field, which the check below rejects.
        ParentFieldName = Report.Columns.FirstOrDefault(t => t.FieldData.FieldName == Report.ParentFieldName)?.FieldData.Name;

        if (string.IsNullOrEmpty(ParentFieldName))
        {
            throw new LoggedException("ParentFieldName '" + Report.ParentFieldName + "' must be included as row for '" + Report.ReportName + "' report");
        }

        ChildFieldName = Report.Columns.FirstOrDefault(t => t.FieldData.FieldName == Report.ChildFieldName)?.FieldData.Name;

        if (string.IsNullOrEmpty(ChildFieldName))
        {
            throw new LoggedException("ChildFieldName '" + Report.ChildFieldName + "' must be included as row for '" + Report.ReportName + "' report");
        }

        var dataPair = view.ToTable().AsEnumerable();

        parentRowsLookup = dataPair.ToLookup(row => Convert.ToString(row[ParentFieldName]));

        foreach (var item in dataPair)
        {
            childRowsLookup[Convert.ToString(item[ChildFieldName])] = item;
        }

        var childIds = childRowsLookup.Keys;

        // A row is top-level when its parent id matches no row's child id, e.g. parent 0 when no
        // row has id 0.
        var topLevelParents = childRowsLookup
                             .Where(item => !childIds.Contains(Convert.ToString(item.Value[ParentFieldName])))
                             .Select(item => item.Value);

        // Copied into a list so the query runs once and later paging and counts see one fixed
        // order.
        this.topLevelParents = new List<DataRow>(topLevelParents);
    }

    public string              ParentFieldName   { get; }
    public string              ChildFieldName    { get; }
    public ReportViewContext   ReportViewContext { get; }
    public ReportDefinition    Report            { get; }
    public bool                ExposeActions     { get; }

    public HierarchicalViewRow[] GetChildrenReportRows(string parentId, string[] expandedRows)
    {
        var children = GetChildrenDataRows(parentId).Select(row => GetFormattedRow(ReportHelper.GetReportRow<HierarchicalViewRow>(Report, row, ++key, ReportViewContext, ExposeActions), row, expandedRows));
        return children.ToArray();
    }

    private IEnumerable<DataRow> GetChildrenDataRows(string parentId)
    {
        if (parentRowsLookup.Contains(parentId))
        {
            return parentRowsLookup[parentId];
        }

        return new DataRow[] { };
    }

    public HierarchicalViewRow[] GetTopLevelParents(int pageIndex, string[] expandedRows)
    {
        var skipItems = 0;
        var takeItems = topLevelParents.Count();

        // A missing or non-positive RowsPerPage returns every top-level row; with 20 per page,
        // page 2 skips 40 and returns rows 41 to 60, and a negative page counts as 0.
        var rowsPerPage = ReportViewContext.Configuration.RowsPerPage ?? 0;

        if (rowsPerPage > 0)
        {
            skipItems = (Math.Max(0, pageIndex) * rowsPerPage);
            takeItems = rowsPerPage;
        }

        return topLevelParents
               .Skip(skipItems)
               .Take(takeItems)
               .Select((row, index) => GetFormattedRow(ReportHelper.GetReportRow<HierarchicalViewRow>(Report, row, ++key, ReportViewContext, ExposeActions), row, expandedRows))
               .ToArray();
    }

    public HierarchicalViewRow[] GetAllTopLevelParents()
    {
        return topLevelParents
               .Select((row, index) => GetFormattedRow(ReportHelper.GetReportRow<HierarchicalViewRow>(Report, row, ++key, ReportViewContext, ExposeActions), row, new string[] { }))
               .ToArray();
    }

    public int GetTopLevelParentsCount()
    {
        return topLevelParents.Count();
    }

    public string GetChildFieldValue(HierarchicalViewRow hierarchicalViewRow)
    {
        return hierarchicalViewRow.Data.FirstOrDefault(t => t.Name == ChildFieldName)?.OutputValue?.ToString();
    }

    public HierarchicalViewRow GetFormattedRow(HierarchicalViewRow reportRow, DataRow row, string[] expandedRows)
    {
        // Leaf when the row names itself as its parent, which would otherwise make it its own
        // child, or when no row lists it as parent.
        reportRow.IsLeaf = (row[ChildFieldName]?.Equals(row[ParentFieldName]) ?? false) || GetChildrenDataRows(Convert.ToString(row[ChildFieldName])).Count() == 0;
        reportRow.IsExpanded = expandedRows.Contains(Convert.ToString(row[ChildFieldName]));
        return reportRow;
    }
}

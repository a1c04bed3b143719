/*
 * Builds the report designer's hint list from a ReportDesignerHintContext, using its context id
 * both to load the report definition and to validate the report through ReportService. Hints
 * depend on validity, on which filters are data sources and on whether columns exist; the rest are
 * fixed, and hints whose HintID HintsSettings reports hidden are filtered out at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Hints;
using TorveNor.Design.Hints.Shared;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.Report
{
    public class DefaultReportDesignerHintFactory : IHintFactory
    {
        public bool ExpectMoreHints => true;
        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            var hints = new List<AbstractHintData>();

            // A context of any other type, or null, throws InvalidOperationException.
            ReportDesignerHintContext hintContext = applicationContext as ReportDesignerHintContext;
            if (hintContext == null)
                throw new InvalidOperationException("Wrong hint context type.");

            // Null for a blank context id, which the filter checks below would dereference, so a
            // resolvable id is a precondition.
            var reportDefinition = hintContext.ReportDefinition;

            var report = ReportService.Instance.ValidateReport(userContext, hintContext.ReportContextId);
            bool reportIsValid = report.IsValid;

            if (reportIsValid)
                            hints.Add(new DebugHintData("Preview your report by clicking here.") { HintOrder = 40 });
            // Fires when no filter is a data source; a null Filters array counts as empty.
            if ((reportDefinition.Filters ?? new IReportFilter[] {}).Any(f => f is IReportDataSource) == false)
                            hints.Add(new ToolboxHintData("Data sources can be added by dragging them from toolbox. All reports must have at least one datasource.") { HintOrder = 10 });
            // All is true on an empty sequence, so no filters gives both toolbox hints; [data
            // source] gives only this one, [data source, plain filter] neither, [plain filter]
            // only the one above.
            if ((reportDefinition.Filters ?? new IReportFilter[] { }).All(f => f is IReportDataSource))
                            hints.Add(new ToolboxHintData("Filters allow you to narrow the data to the data that you want to see. They are dragged from toolbox.") { HintOrder = 20 });
                            // Only the hint above depends on that check; this one and those down
                            // to the add-view hint are added for every report.
                            hints.Add(new ToolboxHintData("Columns can be dragged into report from toolbox.") { HintOrder = 30 });
                            hints.Add(new ToolboxHintData("Calculated columns allow you to define new columns based on the data in the report.") { HintOrder = 40 });
                            hints.Add(new PropertyAreaHintData("You can configure settings for a data source or filter by selecting it and adjusting the properties here.") { HintOrder = 30 });
                            hints.Add(new PropertyAreaHintData("Report paging is defined here.") { HintOrder = 40 });
                            hints.Add(new PropertyAreaHintData("Report subtotals for groups is defined in report properties.") { HintOrder = 50 });
                            hints.Add(new PropertyAreaHintData("Row coloring leverages the rule engine and can be turned on here.") { HintOrder = 60 });
                            hints.Add(new AddColumnHintData() { HintID = "RD_ADD_COLUMN", Hint = "Columns and calculated columns can be added here.", HintOrder = 30 });
                            hints.Add(new AddViewHintData() { HintID = "RD_ADD_VIEW", Hint = "Add a Charts, Matrix, Calendar, or Text view to your report by clicking here.", HintOrder = 50 });

            // Column-header hints need at least one column and all share RD_COL_HEADER, so the
            // final filter judges them by one ID.
            if (reportDefinition.Columns != null && reportDefinition.Columns.Length != 0)
            {
                hints.Add(new ColumnHeaderHintData() { HintID = "RD_COL_HEADER", Hint = "Select column and edit its properties by clicking a column header.", HintOrder = 30 });
                hints.Add(new ColumnHeaderHintData() { HintID = "RD_COL_HEADER", Hint = "Report sorting is set by clicking the sort icon on a column.", HintOrder = 40 });
                hints.Add(new ColumnHeaderHintData() { HintID = "RD_COL_HEADER", Hint = "Report groupoing is set by clicking on the group icon on a column.", HintOrder = 50 });
                hints.Add(new ColumnHeaderHintData() { HintID = "RD_COL_HEADER", Hint = "Columns can be resized and reordered by dragging them in the report grid.", HintOrder = 60 });
            }
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}

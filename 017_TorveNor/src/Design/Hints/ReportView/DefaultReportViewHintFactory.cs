/*
 * Builds the report viewer's hint list from a ReportViewHintContext. Every hint is fixed text with
 * an explicit HintID and HintOrder, except that the add-columns hint also needs an editable view
 * context. Hints whose HintID HintsSettings reports hidden are removed before the array is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.ReportView
{
    public class DefaultReportViewHintFactory : IHintFactory
    {
        public bool ExpectMoreHints => true;

        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            var hints = new List<AbstractHintData>();

            // Any other context type, or null, throws InvalidOperationException.
            ReportViewHintContext hintContext = applicationContext as ReportViewHintContext;
            if (hintContext == null)
                throw new InvalidOperationException("Wrong hint context type.");

            // May be null; only the add-columns check below reads it, and that check guards
            // against null.
            ReportViewContext viewContext = hintContext.ReportViewContext;

            hints.Add(new ReportViewActionsHintData() { HintID = "RVSP.ACTIONS.EDITOR", Hint = "You can open report editor (if you have rights) using action menu.", HintOrder = 30 });
            // These two export hints share one HintID with orders 20 and 10, so the final filter
            // judges them by the same ID.
            hints.Add(new ReportViewActionsHintData() { HintID = "RVSP.ACTIONS.EXPORT", Hint = "Click here to Download/Output your report (as html/pdf/xls) using the 'Download/Send Report' option in action menu.", HintOrder = 20 });
            hints.Add(new ReportViewActionsHintData() { HintID = "RVSP.ACTIONS.EXPORT", Hint = "You can distribute your report via email by using 'Download/Send Report' option under actions menu.", HintOrder = 10 });
            hints.Add(new ReportViewColumnHeaderHintData() { HintID = "RVSP.COLUMNS.ARRANGE", Hint = "Rearrange columns and change their sizes.", HintOrder = 10 });
            hints.Add(new ReportViewColumnHeaderHintData() { HintID = "RVSP.COLUMNS.SORT", Hint = "Change sort order by clicking arrow.", HintOrder = 20 });
            hints.Add(new ReportViewColumnHeaderHintData() { HintID = "RVSP.COLUMNS.GROUP", Hint = "Grouping can be adjusted by clicking on a column header.", HintOrder = 30 });
            hints.Add(new ReportViewColumnHeaderHintData() { HintID = "RVSP.COLUMNS.FILTER", Hint = "You can filter a report by a column (in addition to general at the top).", HintOrder = 40 });
            // Order -1 is the lowest in this list, below the others' range of 10 to 60.
            hints.Add(new ReportViewRefreshHintData() { HintID = "RVSP.REFRESH", Hint = "Click here to refresh your report data.", HintOrder = -1 });
            hints.Add(new ReportViewSaveHintData() { HintID = "RVSP.SAVE", Hint = "Save your report by clicking here. Your report can be saved as new report, personal copy or update of current report.", HintOrder = 50 });
            hints.Add(new ReportViewSearchHintData() { HintID = "RVSP.SEARCH", Hint = "Search data in this report by clicking here.", HintOrder = 20 });
            hints.Add(new ReportViewSelectorHintData() { HintID = "RVSP.SELECT", Hint = "You can change which report you are viewing here.", HintOrder = 40 });
            // Skipped when the view context is missing or CanEditReport is false.
            if (viewContext != null && viewContext.CanEditReport)
                hints.Add(new RuntimeAddColumnsHintData() { HintID = "RVSP.ADD_COLUMN", Hint = "You can add columns from a list of available data to your report.", HintOrder = 50 });
            hints.Add(new PrintReportHintData() { HintID = "RVSP.PRINT", Hint = "You can print the report or email it to someone by clicking here.", HintOrder = 60 });
            // A hint is kept only when HintsSettings does not report its HintID hidden.
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}

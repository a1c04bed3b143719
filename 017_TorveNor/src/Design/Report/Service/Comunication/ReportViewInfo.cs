/*
 * Describes one viewing of a report for the client: who opened it, when, and which views and
 * features the report definition enables. The parameterless constructor captures the user, session
 * and creation time from the current contexts. The definition constructor chains to it, then
 * derives the capability flags from a ReportDefinition.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportViewInfo
    {
        /// <summary>
        /// With no root user context, UserId comes from a SystemUserContext's account.
        /// UserSessionId is filled only when a current context exists and, lacking DataMember, is
        /// not serialized.
        /// </summary>
        public ReportViewInfo() : base()
        {
            this.ChartNames = new string[0];
            Account account = (UserContextHolder.GetRootUserContext() ?? new SystemUserContext()).GetAccount();
            this.UserId = account.EmailAddress;
            AbstractUserContext ctx = UserContextHolder.GetCurrent();
            if(ctx != null){
                this.UserSessionId = ctx.SessionId;
            }
            this.DateTimeCreated = DateUtilities.Now();

            this.rowIds = new ConcurrentDictionary<string, int>();
        }

        /// <summary>
        /// HasColumns, HasRuntimeFilters, HasCharts and HasGroups are true only when the matching
        /// definition array is non-empty. HasHierarchicalView, HasColumnsView, CanEditReport,
        /// IsSnapshot, OutputFlowReferences and HideDefaultOutputHandling are not set here and keep
        /// their defaults.
        /// </summary>
        public ReportViewInfo(ReportDefinition reportDefinition) : this()
        {
            this.ReportId = reportDefinition.RegistrationID;
            this.ReportName = reportDefinition.ReportName;

            this.HasColumns = !ArrayUtilities.IsEmpty(reportDefinition.Columns);
            this.HasSubTotals = reportDefinition.HasSubTotals;
            this.HasRuntimeFilters = !ArrayUtilities.IsEmpty(reportDefinition.RuntimeEditable);
            
            this.HasMatrix = reportDefinition.ShowMatrixView;
            this.HasCharts = !ArrayUtilities.IsEmpty(reportDefinition.Charts);
            if (this.HasCharts)
            {
                // Names follow the definition's chart order; with no charts, ChartNames stays the
                // empty array from the parameterless constructor.
                this.ChartNames = reportDefinition.Charts.Select(item => item.Title).ToArray();
            }
            this.HasTiles = reportDefinition.ShowTileView;
            this.HasPaging = reportDefinition.UsePaging;
            this.HasGroups = !ArrayUtilities.IsEmpty(reportDefinition.ClientGroupBy);
            this.CanTakeSnapshots = reportDefinition.EnableSnapshot;
            this.HasBlurbSummary = reportDefinition.ShowBlurbSummaryView;
            this.HasTextSummary = reportDefinition.ShowTextSummaryView;
            this.DefaultTextViewGroupName = reportDefinition.DefaultTextViewGroupName;

            this.DefaultColumnGroupName = reportDefinition.DefaultColumnGroupName;
            this.DefaultColumnSort = reportDefinition.DefaultColumnSort;
            this.StackedColumns = reportDefinition.StackedColumns;
            // The cell view needs both its show flag and a non-null template; the calendar
            // likewise needs its flag and at least one provider.
            this.ShowCellsTemplate = reportDefinition.ShowCellSummaryView && reportDefinition.CellTemplate != null;
            this.HasCalendar = reportDefinition.ShowCalendarSummaryView && !ArrayUtilities.IsEmpty(reportDefinition.CalendarProviders);

            this.SelectRowFromParameter = reportDefinition.SelectRowFromParameter;
            this.SelectRowParamterName = reportDefinition.SelectRowParamterName;
            this.SelectionBusMappingColumnFieldName = reportDefinition.SelectionBusMappingColumnFieldName;
        }
        
        /// <summary>
        /// Created empty in the parameterless constructor, visible only to derived classes and not
        /// a data member.
        /// </summary>
        protected ConcurrentDictionary<string, int> rowIds;
        #region public properties

        [DataMember]
        public string UserId { get; set; }

        public string UserSessionId { get; set; }

        [DataMember]
        public DateTime DateTimeCreated { get; set; }
        
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string ReportName { get; set; }

        [DataMember]
        public bool IsSnapshot { get; set; }

        #region Visible tabs

        [DataMember]
        public bool HasColumns { get; set; } 
        [DataMember]
        public bool HasRuntimeFilters { get; set; } 
        [DataMember]
        public bool HasSubTotals { get; set; } 
        [DataMember]
        public bool HasMatrix { get; set; }
        [DataMember]
        public bool HasHierarchicalView { get; set; } 
        [DataMember]
        public bool HasColumnsView { get; set; }
        [DataMember]
        public bool HasCharts { get; set; }
        [DataMember]
        public string[] ChartNames { get; set; }
        [DataMember]
        public bool HasPaging { get; set; } 
        [DataMember]
        public bool HasGroups { get; set; }
        [DataMember]
        public bool HasTiles { get; set; } 
        [DataMember]
        public bool HasCalendar { get; set; } 
        [DataMember]
        public bool CanTakeSnapshots { get; set; } 

        [DataMember]
        public bool HasBlurbSummary { get; set; } 
        [DataMember]
        public bool HasTextSummary { get; set; } 

        #endregion

        [DataMember]
        public bool CanEditReport { get; set; }

        [DataMember]
        public string DefaultTextViewGroupName { get; set; }

        [DataMember]
        public bool ShowCellsTemplate { get; set; }

        [DataMember]
        public FlowReference[] OutputFlowReferences { get; set; }

        [DataMember]
        public bool HideDefaultOutputHandling { get; set; }

        [DataMember]
        public string DefaultColumnGroupName { get; set; }
        [DataMember]
        public string DefaultColumnSort { get; set; }
        [DataMember]
        public bool StackedColumns { get; set; }
        [DataMember]
        public bool SelectRowFromParameter { get; set; }
        [DataMember]
        public string SelectRowParamterName { get; set; }
        [DataMember]
        public string SelectionBusMappingColumnFieldName { get; set; }
        #endregion
    }
}

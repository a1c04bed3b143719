/*
 * Wraps a ReportViewContext together with the viewer or matrix part it came from, and exposes the
 * context's data through null-tolerant properties. Each constructor builds or takes a context in
 * its own way: from a typed component model, from a viewer part, from a matrix part translated
 * into an equivalent viewer part, by copying a few fields of another instance, or by taking a
 * context as given. Properties read through ReportViewContext, its Configuration and its
 * ReportViewResult, returning empty arrays, zero, false or null when a link in that chain is
 * missing, and the forwarding setters then do nothing.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using RalroRel.Overrides;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using Newtonsoft.Json;
using System;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportContextInfo
    {
        /// <summary>
        /// The viewer-based constructors set only ReportViewerSilverPart, the matrix constructor
        /// sets both, and the copy and context constructors leave both null.
        /// </summary>
        public ReportViewerPart ReportViewerSilverPart;
        public MatrixPart MatrixSilverPart;

        /// <summary>
        /// The configuration gets only the current UI culture name; the folder id is copied only
        /// when a component model is given, otherwise it stays unset.
        /// </summary>
        public ReportContextInfo(TypedSilverlightComponentModel<ReportViewerPart> rvsp)
        {
            ReportViewerSilverPart = (rvsp == null ? new ReportViewerPart() : rvsp.TypedComponent);
            ReportViewContext = new ReportViewContext
            {
                Configuration = new ReportViewConfiguration
                {
                    CultureName = System.Globalization.CultureInfo.CurrentUICulture.Name
                }
            };
            if(rvsp != null)
                ReportViewContext.FolderId = rvsp.FolderId;
        }

        /// <summary>
        /// A null part is replaced by a default viewer part on the first line, and that part's
        /// fields are then read when the configuration is built.
        /// </summary>
        public ReportContextInfo(ReportViewerPart rvsp)
        {
            ReportViewerSilverPart = rvsp = (rvsp == null ? new ReportViewerPart() : rvsp);
            // Sorts and Groups start null and the row limit comes from the portal's auto-paging
            // threshold; unlike the other building constructors, this one sets no culture name.
            ReportViewContext = new ReportViewContext
            {
                Configuration = new ReportViewConfiguration()
                {
                    UsePaging = rvsp.UsePaging,
                    Sorts = null,
                    Groups = null,
                    MaxReportRows = ModuleSettingsAccessor<PortalSettings>.GetSettings().ReportAutoPagingThreshold
                }
            };
            
            // CanAddColumns is copied only when the part has a value, so an unset part leaves the
            // configuration's own value in place.
            if (rvsp.CanAddColumns.HasValue)
            {
                this.CanAddColumns = rvsp.CanAddColumns;
            }
           
            // Rows per page are taken from the part only when paging is on; with paging off
            // RowsPerPage stays unset.
            if (ReportViewContext.Configuration.UsePaging == true)
            {
                ReportViewContext.Configuration.RowsPerPage = rvsp.RowsPerPage;
            }
        }

        public ReportContextInfo(MatrixPart matrixPart)
        {
            MatrixSilverPart = (matrixPart == null ? new MatrixPart() : matrixPart);
            ReportViewContext = new ReportViewContext
            {
                Configuration = new ReportViewConfiguration()
                {
                    CultureName = System.Globalization.CultureInfo.CurrentUICulture.Name
                }
            };
            // Builds a viewer part that mirrors the matrix part's settings: the header flag is
            // inverted, the boolean export flag becomes Show or Off, and the view is fixed to
            // tabular with report selection allowed and a fixed no-data message.
            ReportViewerSilverPart = new ReportViewerPart
            {
                HideSilverpartHeader = !MatrixSilverPart.ShowSilverpartHeader,
                SaveGridSettingsMode = SettingsSaveMode.RemoveCurrentUserReportSettings,
                KeepSearchOpen = MatrixSilverPart.KeepSearchOpen,
                AllowReportSelection = true,
                DataDrillView = MatrixSilverPart.DataDrillView,
                NoDataMessage = "No Data To Display",
                DefaultReportID = MatrixSilverPart.ReportId,
                RefreshOnAnyFolderChange = MatrixSilverPart.RefreshOnAnyFolderChange,
                RefreshOnCurrentFolderChange = MatrixSilverPart.RefreshOnCurrentFolderChange,
                RefreshOnContainedEntityChange = MatrixSilverPart.RefreshOnContainedEntityChange,
                RefreshOnTreeChange = MatrixSilverPart.RefreshOnTreeChange,
                RefreshReportByFolder = MatrixSilverPart.RefreshReportByFolder,
                RefreshReportByFolderAndKey = MatrixSilverPart.RefreshReportByFolderAndKey,
                RefreshReportByKey = MatrixSilverPart.RefreshReportByKey,
                RefreshReportKeys = MatrixSilverPart.RefreshReportKeys,
                ReportViews = Welnotec.Components.Page.ReportViewer.Views.Tabular,
                ShowExportButton = MatrixSilverPart.ShowExportButton ? OptionShowMode.Show : OptionShowMode.Off,
                ShowFiltersMode = MatrixSilverPart.ShowFiltersMode,
            };
        }

        public ReportContextInfo(ReportContextInfo rci)
        {
            // Carries over only ContextId, Configuration and FolderId; report id, name, snapshot
            // flag, results and both parts are not carried. rci and its context must be non-null,
            // since ContextId is read without a null check.
            ReportViewContext = new ReportViewContext
            {
                ContextId = rci.ReportViewContext.ContextId,
                Configuration = rci.Configuration,
                FolderId = rci.FolderId
            };
        }

        public ReportContextInfo(ReportViewContext context)
        {
            // The context is used as given, including null, in which case every property below
            // falls back to its empty value.
            ReportViewContext = context;
        }
        public bool IsLoading { get; set; }
        public String FolderId => ReportViewContext?.FolderId;
        public String ReportId { get => ReportViewContext?.ReportId; set{if(ReportViewContext!=null)ReportViewContext.ReportId = value; } }
        public String ReportName { get => ReportViewContext?.ReportName ; set { if (ReportViewContext != null) ReportViewContext.ReportName = value; } }
        /// <summary>
        /// Gives ReportName only for a snapshot and null otherwise, so one name field serves both
        /// cases.
        /// </summary>
        public String SnapshotName => ReportViewContext != null && ReportViewContext.IsSnapshot ? ReportViewContext.ReportName : null;

        public bool IsSnapshot { get => ReportViewContext != null && ReportViewContext.IsSnapshot ; 
            set { if (ReportViewContext != null) ReportViewContext.IsSnapshot = value; } }
        public bool IsReportFavorite => ReportViewContext != null && ReportViewContext.IsFavorite;
        public ReportViewConfiguration Configuration => ReportViewContext?.Configuration;
        /// <summary>
        /// A missing context yields a new empty array, while a present context's own array is
        /// returned as it is.
        /// </summary>
        public string[] SharedFilters => ReportViewContext != null ? ReportViewContext.SharedFilters : new string[]{};
        public string[] RuntimeFilters => ReportViewContext != null ? ReportViewContext.RuntimeFilters : new string[]{};
        /// <summary>
        /// Column, group, sort and filter values go through Configuration; a write without a
        /// configuration is dropped with no error.
        /// </summary>
        public ReportColumnInfo[] Columns { get => Configuration != null ? Configuration.Columns : new ReportColumnInfo[] { }; set { if (Configuration != null) Configuration.Columns = value; } }
        public string[] Groups { get => Configuration != null ? Configuration.Groups : new string[] { } ; set { if (Configuration != null) Configuration.Groups = value; } }
        public string[] Sorts { get => Configuration != null ? Configuration.Sorts : new string[] { }; set { if (Configuration != null) Configuration.Sorts = value; } }
        public int? RowsPerPage { get => Configuration?.RowsPerPage; set { if (Configuration != null) Configuration.RowsPerPage = value ; } }
        /// <summary>
        /// Reports false, not null, when there is no configuration, although the property itself is
        /// nullable.
        /// </summary>
        public bool? CanAddColumns { get => Configuration != null ? Configuration.CanAddColumns : false; 
            set { if (Configuration !=  null) Configuration.CanAddColumns = value; } }
        public DataPair[] FilterValues { get => Configuration != null ? Configuration.FilterValues : new DataPair[]{} ; set { if (Configuration != null) Configuration.FilterValues = value; } }
        public ReportViewContext ReportViewContext { get; set; }
        public ReportViewResult ReportViewResult => ReportViewContext?.ReportViewResult;
        public ReportCells ReportCells => ReportViewResult?.ReportCells;
        public TableTemplate CellTemplate => ReportCells?.Template;
        public ReportCellOutput[] Cells => ReportCells != null ? ReportCells.Cells : new ReportCellOutput[]{};
        /// <summary>
        /// Page index, page count and row count read as 0 when the context or result is absent.
        /// </summary>
        public int PageIndex => ReportViewContext?.PageIndex ?? 0;
        public int PageCount => ReportViewContext?.PageCount ?? 0;
        public int RowCount => ReportViewResult?.RowCount ?? 0;
        public ChartInfo[] Charts => ReportViewContext != null ? ReportViewContext.Charts : new ChartInfo[]{};
        public TorveNor.Design.Report.Calendar.CalendarItem[] CalendarItems => ReportViewContext != null ? ReportViewContext.CalendarItems : new TorveNor.Design.Report.Calendar.CalendarItem[]{};
        public bool IsSourceSetInContext { get; set; }
        public bool UsePageContextParameters { get; set; }
    }
}

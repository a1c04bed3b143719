/*
 * Wraps a ReportViewContext and exposes its fields, and those of its configuration and result, as
 * null-safe properties, so views can read a report's state without checking each level. The
 * constructors build the context from a typed component model, a report viewer part, a matrix
 * part, another instance or an existing context. Those built from parts seed the configuration
 * with the current user's culture name. Reads fall back to null, zero, false or an empty array
 * when the context, configuration or result is missing, and writes are dropped in that case. The
 * viewer and matrix part fields keep the settings the instance was built from.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportContextInfo
    {

        /// <summary>
        /// Filled by the three part-based constructors; the copy and context constructors leave it
        /// null.
        /// </summary>
        public ReportViewerPart ReportViewerSilverPart;
        /// <summary>
        /// Set only by the matrix constructor; it is null for every other constructor.
        /// </summary>
        public MatrixPart MatrixSilverPart;

        /// <summary>
        /// When the model is null a default part is used and FolderId stays unset; MatrixSilverPart
        /// stays null.
        /// </summary>
        public ReportContextInfo(TypedSilverlightComponentModel<ReportViewerPart> rvsp)
        {
            ReportViewerSilverPart = rvsp != null ? rvsp.TypedComponent : new ReportViewerPart();
            
            ReportViewContext = new ReportViewContext
            {
                Configuration = new ReportViewConfiguration { CultureName = UserSpecificCache.GetUserCulture().Name }
            };

            if (rvsp != null)
            {
                ReportViewContext.FolderId = rvsp.FolderId;
            }
        }

        public ReportContextInfo(ReportViewerPart rvsp)
        {
            ReportViewerSilverPart = rvsp ?? new ReportViewerPart();
            ReportViewContext = new ReportViewContext();

            // The paging flag comes from the part and the row cap comes from the portal's
            // auto-paging threshold.
            ReportViewContext.Configuration = new ReportViewConfiguration
            {
                CultureName = UserSpecificCache.GetUserCulture().Name,
                UsePaging = ReportViewerSilverPart.UsePaging,
                MaxReportRows = ServerCache.GetPortalSettings().ReportAutoPagingThreshold
            };

            // CanAddColumns goes through the property setter into Configuration, so this must run
            // after the configuration is assigned; a null on the part keeps the configuration's
            // own value.
            if (ReportViewerSilverPart.CanAddColumns != null)
            {
                CanAddColumns = ReportViewerSilverPart.CanAddColumns;
            }

            // RowsPerPage is copied only when paging is switched on; a null or false UsePaging
            // leaves it unset.
            if (ReportViewContext.Configuration.UsePaging != null && ReportViewContext.Configuration.UsePaging.Value == true)
                ReportViewContext.Configuration.RowsPerPage = ReportViewerSilverPart.RowsPerPage;
        }

        public ReportContextInfo(MatrixPart matrixPart)
        {
            MatrixSilverPart = matrixPart ?? new MatrixPart();

            ReportViewContext = new ReportViewContext
            {
                Configuration = new ReportViewConfiguration
                {
                    CultureName = UserSpecificCache.GetUserCulture().Name
                },
            };

            // Turns the matrix settings into an equivalent viewer part showing the Matrix view:
            // header visibility is the inverse of ShowSilverpartHeader, the export button is
            // Hidden unless the matrix shows it, grid settings save for everyone, report selection
            // is allowed and the matrix report becomes the default report.
            this.ReportViewerSilverPart = new ReportViewerPart() {HideSilverpartHeader = !MatrixSilverPart.ShowSilverpartHeader,
                SaveGridSettingsMode=SettingsSaveMode.Everyone,KeepSearchOpen=MatrixSilverPart.KeepSearchOpen, AllowReportSelection = true, 
                DataDrillView = MatrixSilverPart.DataDrillView, NoDataMessage = "No Data To Display", DefaultReportID = MatrixSilverPart.ReportId, 
                RefreshOnAnyFolderChange = MatrixSilverPart.RefreshOnAnyFolderChange, RefreshOnCurrentFolderChange = MatrixSilverPart.RefreshOnCurrentFolderChange, RefreshOnContainedEntityChange = MatrixSilverPart.RefreshOnContainedEntityChange,
                RefreshOnTreeChange = MatrixSilverPart.RefreshOnTreeChange, RefreshReportByFolder = MatrixSilverPart.RefreshReportByFolder, RefreshReportByFolderAndKey = MatrixSilverPart.RefreshReportByFolderAndKey, RefreshReportByKey = MatrixSilverPart.RefreshReportByKey, RefreshReportKeys = MatrixSilverPart.RefreshReportKeys, ReportViews = Views.Matrix, ShowExportButton = !MatrixSilverPart.ShowExportButton ? OptionShowMode.Hidden : OptionShowMode.Show, ShowFiltersMode = MatrixSilverPart.ShowFiltersMode};
        }
        /// <summary>
        /// Starts a new context that keeps only the context id, the folder and the same
        /// Configuration object as rci, so later changes to columns, sorts or filters show up in
        /// both; report id, name, result and both part fields are not carried over.
        /// </summary>
        public ReportContextInfo(ReportContextInfo rci)
        {
            this.ReportViewContext = new ReportViewContext
                                         {
                                             ContextId = rci.ReportViewContext.ContextId, 
                                             Configuration = rci.Configuration,
                                             FolderId = rci.FolderId
                                         };
        }

        /// <summary>
        /// Wraps the given context as is; both part fields stay null, and a null context makes
        /// every property return its fallback.
        /// </summary>
        public ReportContextInfo(ReportViewContext context)
        {
            this.ReportViewContext = context;
        }

        public bool IsLoading { get; set; }

        /// <summary>
        /// Read-only here; the folder is set on ReportViewContext directly or by the constructors.
        /// </summary>
        public string FolderId
        {
            get { return ReportViewContext != null ? ReportViewContext.FolderId : null; }
        }

        public string ReportId
        {
            get { return ReportViewContext != null ? ReportViewContext.ReportId : null; }
            set
            {
                if (ReportViewContext != null) ReportViewContext.ReportId = value;
            }
        }
        
        public string ReportName
        {
            get { return ReportViewContext != null ? ReportViewContext.ReportName : null; }
            set
            {
                if (ReportViewContext != null) ReportViewContext.ReportName = value;
            }
        }
        
        public string SnapshotName
        {
            // The report name doubles as the snapshot name and is returned only when the context
            // is flagged as a snapshot; otherwise null.
            get { return ReportViewContext != null && ReportViewContext.IsSnapshot ? ReportViewContext.ReportName : null; }
        }

        public bool IsSnapshot
        {
            get { return ReportViewContext != null && ReportViewContext.IsSnapshot; }
            set
            {
                if (ReportViewContext != null) ReportViewContext.IsSnapshot = value;
            }
        }

        public bool IsReportFavorite
        {
            get { return ReportViewContext != null && ReportViewContext.IsFavorite; }
        }

        public ReportViewConfiguration Configuration
        {
            get { return ReportViewContext != null ? ReportViewContext.Configuration : null; }
        }

        public string[] SharedFilters
        {
            // The array getters return a new empty array for a missing context, so callers can
            // enumerate without checking that level.
            get { return ReportViewContext != null ? ReportViewContext.SharedFilters : new string[] { }; }
        }

        public string[] RuntimeFilters
        {
            get { return ReportViewContext != null ? ReportViewContext.RuntimeFilters : new string[] { }; }
        }

        public ReportColumnInfo[] Columns
        {
            get { return Configuration != null ? Configuration.Columns : new ReportColumnInfo[] { }; }
            set
            {
                if (Configuration != null) Configuration.Columns = value;
            }
        }

        public string[] Groups
        {
            get { return Configuration != null ? Configuration.Groups : new string[] { }; }
            set
            {
                if (Configuration != null) Configuration.Groups = value;
            }
        }

        public string[] Sorts
        {
            get { return Configuration != null ? Configuration.Sorts : new string[] { }; }
            set
            {
                if (Configuration != null) Configuration.Sorts = value;
            }
        }

        public int? RowsPerPage
        {
            get
            {
                // Null both when there is no configuration and when the configuration has no page
                // size.
                int? rp = Configuration != null ? Configuration.RowsPerPage : null;
                return rp;
            }
            set
            {
                if (Configuration != null) Configuration.RowsPerPage = value;
            }
        }
        
        public bool? CanAddColumns
        {
            // Falls back to false, not null, when there is no configuration, so a null result
            // means the configuration itself holds no value.
            get { return Configuration != null ? Configuration.CanAddColumns : false; }
            set
            {
                if (Configuration != null) Configuration.CanAddColumns = value;
            }
        }

        public DataPair[] FilterValues
        {
            get { return Configuration != null ? Configuration.FilterValues : new DataPair[] { }; }
            set
            {
                if (Configuration != null)
                    Configuration.FilterValues = value;
            }

        }
        public ReportViewContext ReportViewContext { get; set; }

        public ReportViewResult ReportViewResult
        {
            // ReportViewResult, ReportCells, CellTemplate and Cells each step one level down and
            // stop at the first missing level; for example, a context without a result gives
            // CellTemplate null and Cells an empty array.
            get { return ReportViewContext != null ? ReportViewContext.ReportViewResult : null; }
        }

        public ReportCells ReportCells
        {
            get { return ReportViewResult != null ? ReportViewResult.ReportCells : null; }
        }

        public TableTemplate CellTemplate
        {
            get { return ReportCells != null ? ReportCells.Template : null; }
        }

        public ReportCellOutput[] Cells
        {
            get { return ReportCells != null ? ReportCells.Cells : new ReportCellOutput[] { }; }
        }

        public int PageIndex
        {
            // A missing context gives 0, the same value a context on page index 0 gives.
            get { return ReportViewContext != null ? ReportViewContext.PageIndex : 0; }
        }

        public int PageCount
        {
            get { return ReportViewContext != null ? ReportViewContext.PageCount : 0; }
        }

        public int RowCount
        {
            // Read from the result rather than the context, so it is 0 until a result is attached.
            get { return ReportViewResult != null ? ReportViewResult.RowCount : 0; }
        }

        public ChartInfo[] Charts
        {
            get { return ReportViewContext != null ? ReportViewContext.Charts : new ChartInfo[] { }; }
        }

        public CalendarItem[] CalendarItems
        {
            get { return ReportViewContext != null ? ReportViewContext.CalendarItems : new CalendarItem[] { }; }
        }

        public bool IsSourceSetInContext { get; set; }
        public bool UsePageContextParameters { get; set; }
    }
}

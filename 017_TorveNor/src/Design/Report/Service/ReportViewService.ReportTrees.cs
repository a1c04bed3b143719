/*
 * Builds the report picker trees and chart-source trees of the report view service, and routes
 * output handler requests. GetReportsForTree is the hub: it assembles up to three top-level nodes
 * (default folder, current folder, Favorites), each filled through ReportHelper with an optional
 * element filter, then walks the whole tree to flag the default report. The matrix and chart entry
 * points call it with a fixed filter and convert the result. ToChartSources mirrors that tree node
 * for node and attaches series from GetChartSubtotals to report nodes. The output methods build or
 * look up a ReportViewContext and pass it to the context-based overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService
    {
        #region Report trees

        /// <summary>
        /// The report picker tree: the default folder's reports (when asked for), the current
        /// folder's reports and the user's favorite reports, each under its own node. The default
        /// report is marked IsDefault wherever it appears.
        /// </summary>
        public ReportForTree[] GetReportsForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filter)
        {
            // Node order in the result is fixed: default folder, current folder, Favorites, each
            // present only when its condition below holds.
            List<ReportForTree> items = new List<ReportForTree>();

            // The default folder node is built only on request and with a non-empty id; a folder
            // that FolderService can't find yields null and is dropped rather than added as an
            // empty node.
            if (includeFolderDefaultReports && !string.IsNullOrEmpty(defaultFolderId))
            {
                ReportForTree defaultFolderItem = BuildFolderForTree(userContext, defaultFolderId, includeSnapshots, from, to, filter);
                if (defaultFolderItem != null)
                {
                    // IsDefault on a folder node marks the default folder; MarkDefaultReport below
                    // sets the same flag on report nodes only.
                    defaultFolderItem.IsDefault = true;
                    items.Add(defaultFolderItem);
                }
            }

            // A current folder whose id equals defaultFolderId is never given its own node,
            // whether or not the default folder node was built.
            if (!string.IsNullOrEmpty(currentFolderId) && currentFolderId != defaultFolderId)
            {
                ReportForTree currentFolderItem = BuildFolderForTree(userContext, currentFolderId, includeSnapshots, from, to, filter);
                if (currentFolderItem != null)
                    items.Add(currentFolderItem);
            }

            if (includeFavorites)
            {
                // Favorites is a synthetic node with the fixed id and name "Favorites"; it is
                // added even when the user has no favorites, then with an empty Children array.
                // Each favorite report gets its snapshots in the from/to range as children only
                // when includeSnapshots is set.
                items.Add(new ReportForTree()
                {
                    Id = "Favorites",
                    Name = "Favorites",
                    IsFavorite = true,
                    Children = ReportHelper.GetMyFavouriteReports(userContext, filter)
                        .Select(report => new ReportForTree(report)
                        {
                            IsFavorite = true,
                            Children = includeSnapshots ? ReportHelper.BuildSnapshots(userContext, report.ElementRegistrationID, from, to).ToArray() : new ReportForTree[0]
                        })
                        .ToArray()
                });
            }

            // Runs after every node exists, so a report listed both in a folder and in Favorites
            // is flagged in both places.
            if (!string.IsNullOrEmpty(defaultReportId))
                MarkDefaultReport(items, defaultReportId);

            return items.ToArray();
        }

        /// <summary>
        /// Same tree as GetReportsForTree, holding only reports that have a matrix.
        /// </summary>
        public ReportForTree[] GetReportsWithMatrixForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to)
        {
            // Only the filter differs; HasMatrixFilter is applied both to the folder nodes and to
            // the favorites query.
            return GetReportsForTree(userContext, defaultReportId, defaultFolderId, currentFolderId, includeFolderDefaultReports, includeFavorites, includeSnapshots, from, to, new HasMatrixFilter());
        }

        /// <summary>
        /// The direct subfolders and reports of one folder, for expanding a folder node.
        /// </summary>
        public ReportForTree[] GetFolderReportsForTree(AbstractUserContext userContext, String folderId, bool includeSnapshots, DateTime? from, DateTime? to)
        {
            Folder folder = FolderService.Instance.GetByID(userContext, folderId);
            // An unknown folder id gives an empty array, not null.
            if (folder == null)
                return new ReportForTree[0];

            // The folder node is only a holder: BuildReportForTree fills its Children with no
            // element filter, and just those children are returned, so the caller can attach them
            // under its own existing node.
            ReportForTree parent = new ReportForTree() { Id = folder.FolderID, Name = folder.EntityName };
            ReportHelper.BuildReportForTree(userContext, parent, folder, includeSnapshots, from, to, null, false);
            return parent.Children;
        }

        /// <summary>
        /// Shared by the default and current folder nodes: returns null for an unknown folder so
        /// the caller can skip it, otherwise a folder node whose children BuildReportForTree fills
        /// with the filter applied.
        /// </summary>
        private static ReportForTree BuildFolderForTree(AbstractUserContext userContext, string folderId, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filter)
        {
            Folder folder = FolderService.Instance.GetByID(userContext, folderId);
            if (folder == null)
                return null;

            ReportForTree item = new ReportForTree() { Id = folder.FolderID, Name = folder.EntityName };
            ReportHelper.BuildReportForTree(userContext, item, folder, includeSnapshots, from, to, filter);
            return item;
        }

        /// <summary>
        /// Depth-first over the whole tree, marking every report node whose Id matches; a folder
        /// node with a matching Id is left alone because IsReport is checked first. Nodes with null
        /// Children end the recursion.
        /// </summary>
        private static void MarkDefaultReport(IEnumerable<ReportForTree> items, string defaultReportId)
        {
            foreach (ReportForTree item in items)
            {
                if (item.IsReport && item.Id == defaultReportId)
                    item.IsDefault = true;
                if (item.Children != null)
                    MarkDefaultReport(item.Children, defaultReportId);
            }
        }

        #endregion

        #region Chart sources

        /// <summary>
        /// The series a chart built on the report can show: the report's subtotals, or with
        /// useMatrix the columns of its computed matrix.
        /// </summary>
        public SubCalcFieldDefinition[] GetChartSubtotals(AbstractUserContext userContext, String reportId, bool useMatrix)
        {
            // Without the matrix the series are the stored subtotals; a missing report, or one
            // without subtotals, gives an empty array rather than null.
            if (!useMatrix)
            {
                ReportDefinition report = ReportHelper.LoadReport(userContext, reportId);
                if (report == null || !report.HasSubTotals)
                    return new SubCalcFieldDefinition[0];
                return report.SubTotals;
            }

            // The matrix path builds a fresh uncached context and computes the matrix on every
            // call; a report without a matrix definition returns empty before any computation.
            ReportViewContext context = BuildUncachedContext(userContext, reportId, null, null);
            if (context.ReportDefinition.MatrixDefinition == null)
                return new SubCalcFieldDefinition[0];
            Output output = ReportMatrixHelper.ComputeMatrix(context);
            if (output == null || output.Columns == null)
                return new SubCalcFieldDefinition[0];
            // Each matrix column becomes a series carrying only its name; for columns named Q1 and
            // Q2 the result is two definitions with OutputName Q1 and Q2.
            return output.Columns.Select(column => new SubCalcFieldDefinition() { OutputName = column.Name }).ToArray();
        }

        /// <summary>
        /// Chart sources from the reports that have subtotals or groupings.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromReports(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        {
            // No default report id is passed, so only the default folder node carries IsDefault;
            // snapshots are never included in chart sources.
            ReportForTree[] tree = GetReportsForTree(userContext, null, defaultFolderId, currentFolderId, true, includeFavorites, false, null, null, new HasSubtotalsOrGroupingsFilter());
            return ToChartSources(userContext, tree, false);
        }

        /// <summary>
        /// Chart sources from the reports that have a matrix.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromMatrices(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        {
            ReportForTree[] tree = GetReportsForTree(userContext, null, defaultFolderId, currentFolderId, true, includeFavorites, false, null, null, new HasMatrixFilter());
            return ToChartSources(userContext, tree, true);
        }

        /// <summary>
        /// The one chart source of a report, with its series.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromReport(AbstractUserContext userContext, string reportId, bool useMatrix)
        {
            // The node name comes from the element registration, and the report itself is loaded
            // only inside GetChartSubtotals; an unknown id gives an empty array.
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(reportId);
            if (registration == null)
                return new ChartSourceForTree[0];

            return new ChartSourceForTree[]
            {
                new ChartSourceForTree()
                {
                    Id = reportId,
                    Name = registration.EntityName,
                    IsReport = true,
                    UseMatrix = useMatrix,
                    Series = GetChartSubtotals(userContext, reportId, useMatrix),
                    Children = new ReportForTree[0]
                }
            };
        }

        private ChartSourceForTree[] ToChartSources(AbstractUserContext userContext, IEnumerable<ReportForTree> items, bool useMatrix)
        {
            // Null Children on leaf nodes become an empty array, which also ends the recursion.
            // Series are fetched per report node, so each report in the tree costs a report load
            // or, with useMatrix, a matrix computation; folder nodes get null Series.
            return (items ?? new ReportForTree[0])
                .Select(item => new ChartSourceForTree()
                {
                    Id = item.Id,
                    Name = item.Name,
                    IsReport = item.IsReport,
                    IsFavorite = item.IsFavorite,
                    IsDefault = item.IsDefault,
                    IsUserView = item.IsUserView,
                    ViewSourceId = item.ViewSourceId,
                    ViewSourceFolderId = item.ViewSourceFolderId,
                    UseMatrix = useMatrix,
                    Series = item.IsReport ? GetChartSubtotals(userContext, item.Id, useMatrix) : null,
                    Children = ToChartSources(userContext, item.Children, useMatrix)
                })
                .ToArray();
        }

        #endregion

        #region Output handlers

        /// <summary>
        /// Runs the output handler flow on the stored report, in the given folder.
        /// </summary>
        public FileData ProcessReportForOutput(AbstractUserContext userContext, String reportId, String handlerId, String folderId)
        {
            // Builds an uncached context for the stored report scoped to folderId and hands it,
            // with the handler id, to the context overload.
            return ProcessReportContextForOutput(BuildUncachedContext(userContext, reportId, folderId, null), handlerId);
        }

        /// <summary>
        /// Runs the output handler flow on the report as it is shown in the view context.
        /// </summary>
        public FileData ProcessReportContextForOutput(AbstractUserContext userContext, String reportViewContextId, String handlerId)
        {
            // The cached context is looked up by id; a missing one raises a LoggedException naming
            // the id instead of returning an empty file.
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                throw new LoggedException(string.Format("Report view context '{0}' was not found", reportViewContextId));
            return ProcessReportContextForOutput(context, handlerId);
        }

        #endregion
    }
}

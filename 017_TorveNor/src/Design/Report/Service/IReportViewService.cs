/*
 * Declares the WCF service contract through which clients open, page, reshape, drill into,
 * snapshot, export and save report views. Entry calls are addressed by an element registration id
 * and folder id and hand back a ReportViewContext, a typed result or JSON. Most later calls
 * address an existing view by a reportViewContextId string and carry
 * ForwardCallToRepoViewContextCacheOwner. Many data calls come in pairs that take the same inputs,
 * one returning typed objects and one returning a String. Every exposed operation except
 * GetOutputPreviewReportByKey takes an AbstractUserContext as its first parameter.
 */
using System;

using System.ServiceModel;

using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// WCF builds the message and action names from method and parameter names, so renaming either
    /// changes the wire contract for existing clients. Any operations that IAuthenticatedService
    /// itself marks as contract operations become part of this contract through inheritance.
    /// </summary>
    [ServiceContract]
    public interface IReportViewService : IAuthenticatedService
    {
        /// <summary>
        /// Takes only the user context and returns an array of ReportInfo. The three calls below
        /// manage the same favourites, keyed by a report registration id string.
        /// </summary>
        [OperationContract]
        ReportInfo[] GetMyFavouriteReports(AbstractUserContext userContext);

        /// <summary>
        /// The parameter is spelled reportRegistrationId here but reportRegistrationID in the add
        /// and remove calls. Because parameter names become message element names, each spelling
        /// has to stay as it is for its own operation.
        /// </summary>
        [OperationContract]
        bool IsReportFavorite(AbstractUserContext userContext, String reportRegistrationId);

        /// <summary>
        /// Void, so the caller gets no result back; success can only be checked afterwards through
        /// IsReportFavorite or GetMyFavouriteReports.
        /// </summary>
        [OperationContract]
        void AddReportToFavorites(AbstractUserContext userContext, String reportRegistrationID);

        [OperationContract]
        void RemoveReportFromFavorites(AbstractUserContext userContext, String reportRegistrationID);

        /// <summary>
        /// Looks a view up by elementRegistrationId alone, with no folder, context id or
        /// configuration, and its reply is not marked for compression.
        /// </summary>
        [OperationContract]
        ReportViewInfo GetReportViewInfo(AbstractUserContext userContext, String elementRegistrationId);

        /// <summary>
        /// Addressed by registration id and folder id, so it carries no forwarding attribute; a
        /// previous context id and a snapshot name travel as plain arguments, together with the
        /// configuration, page index and output type.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType type);
        /// <summary>
        /// Same inputs as BuildReportViewInfo plus a trailing formSessionId, which ties the built
        /// view to a form session.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportViewContext BuildFormSessionBasedReportViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType type, String formSessionId);

        /// <summary>
        /// String twin of BuildReportViewInfo. Its output-type parameter is named textOutputType
        /// instead of type, so the two operations differ on the wire in that element name.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        String BuildJsonReportViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Unlike the other Build calls it takes no page index and no output type, only the
        /// configuration.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportViewContext BuildMatrixViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration);
        /// <summary>
        /// Takes just a context id and returns a String. The next operation does the same for a
        /// single column, adding columnId.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String BuildRuntimeEditContext(AbstractUserContext userContext, string reportViewContextId);
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String BuildReportColumnRuntimeEditContext(AbstractUserContext userContext, string reportViewContextId, string columnId);

        /// <summary>
        /// Takes an existing context id together with a new configuration, page index and output
        /// type, and returns the whole ReportViewContext.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext UpdateReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Same context id and configuration as UpdateReportViewInfo, but with no paging or output
        /// type, and returns only the Tile array.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        Tile[] UpdateReportViewInfoAndGetTiles(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration);
        /// <summary>
        /// Takes a page index but no output type and returns TextViewResultData rather than a whole
        /// context.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        TextViewResultData UpdateTextViewReultData(AbstractUserContext userContext, String reportViewContextId, ReportViewConfiguration configuration, int pageIndex);

        /// <summary>
        /// String twin of UpdateReportViewInfo with an identical parameter list.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String UpdateJsonReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Same parameter list and return type as UpdateReportViewInfo; the two operations are told
        /// apart only by their names.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext RefreshReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// String twin of RefreshReportData with an identical parameter list.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String RefreshJsonReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Takes no configuration, only a page index and output type against an existing context,
        /// and returns a ReportViewResult rather than a whole context.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewResult LoadReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// String twin of LoadReportData.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String LoadJsonReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Adds an IntersectionData and a useMatrix flag to the paging arguments, so one operation
        /// serves both the matrix and the non-matrix case.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext LoadReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix);



        /// <summary>
        /// String twin of LoadReportIntersectionData with the same parameters.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String LoadJsonReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix);

        /// <summary>
        /// A tile is passed as both tileId and tileName, and both are sent on every call.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext LoadReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName);

        /// <summary>
        /// String twin of LoadReportTileData.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String LoadJsonReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName);

        /// <summary>
        /// Addressed by registration id and folder id with no context id, so it is not forwarded;
        /// it returns a ReportViewResult directly.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportViewResult LoadReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId);

        /// <summary>
        /// Same as LoadReportRawData with one extra queryString argument, passed as a single raw
        /// string.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportViewResult LoadReportRawDataWithQueryString(AbstractUserContext userContext, string elementRegistrationId, string folderId, string queryString);



        /// <summary>
        /// String twin of LoadReportRawData; no String twin exists for the queryString variant.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        String LoadJsonReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId);

        /// <summary>
        /// The dimension is passed by both id and name; isRow chooses between row and column
        /// dimensions. Void, so the caller learns of any effect only through a later load.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void HideMatrixDimensionByName(AbstractUserContext userContext, String reportViewContextId, String dimensionId, String dimensionName, bool isRow);

        /// <summary>
        /// Counterpart of HideMatrixDimensionByName with an identical parameter list.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ShowMatrixDimensionByName(AbstractUserContext userContext, String reportViewContextId, String dimensionId, String dimensionName, bool isRow);

        /// <summary>
        /// isSummaryTemplate chooses which of two table templates is loaded; UpdateTableTemplate
        /// below takes the same flag.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        TableTemplate LoadTableTemplate(AbstractUserContext userContext, String reportViewContextId, bool isSummaryTemplate);

        /// <summary>
        /// Takes a whole TableTemplate plus the same isSummaryTemplate flag, so a caller writing
        /// back what LoadTableTemplate returned should pass the same flag value.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void UpdateTableTemplate(AbstractUserContext userContext, String reportViewContextId, TableTemplate template, bool isSummaryTemplate);

        /// <summary>
        /// Returns an Output for a context id; ComputeMatrix further down returns the same type but
        /// is addressed by reportId and folderId.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        Output ComputeReportViewInfoMatrix(AbstractUserContext userContext, String reportViewContextId);

        /// <summary>
        /// Same as ComputeReportViewInfoMatrix with one extra filterText string.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        Output ComputeFilteredReportViewInfoMatrix(AbstractUserContext userContext, string reportViewContextId, String filterText);


        /// <summary>
        /// Matrix intersection lookup against a context id; the next three operations pair it with
        /// a String form and an aggregation variant that take the same IntersectionData.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewResult GetReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        string GetJsonReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection);

        /// <summary>
        /// Aggregation counterpart of GetReportViewMatrixIntersectionData, with the same parameters
        /// and return type.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewResult GetReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        string GetJsonReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection);

        /// <summary>
        /// Takes a start and end DateTime and an int? limitItems, so null is a legal value on the
        /// wire for the item cap.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        CalendarItem[] GetCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems);

        /// <summary>
        /// Takes the same date range as GetCalendar but no item cap, plus an output type, and
        /// returns a whole ReportViewContext.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext DrillCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, ReportTextOutputType textOutputType);

        /// <summary>
        /// Drills by a String cellId together with the usual page index and output type.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewContext DrillMatrix(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, String cellId);

        /// <summary>
        /// Same parameter list and return type as GetCalendar; only the operation name tells them
        /// apart.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        CalendarItem[] GetCalendarForCalendarSummary(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems);

        /// <summary>
        /// Takes only the context id; GetTileData and GetJsonTileData then address one tile by both
        /// tileId and tileName.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        Tile[] GetTiles(AbstractUserContext userContext, string reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewResult GetTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        String GetJsonTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName);

        /// <summary>
        /// Checks a snapshot name against a context; SaveReportViewSnapshot below takes the same
        /// pair.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        bool ReportViewSnapshotExists(AbstractUserContext userContext, string reportViewContextId, string snapshotName);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void SaveReportViewSnapshot(AbstractUserContext userContext, string reportViewContextId, string snapshotName);

        /// <summary>
        /// Void and forwarded. ReleaseDrillDownDataTable below takes the same context id alone.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ReleaseReportContext(AbstractUserContext userContext, string reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ReleaseDrillDownDataTable(AbstractUserContext userContext, string reportViewContextId);

        /// <summary>
        /// Runs a handler named by a string for a whole ReportRow object; RunRowFlowHandler below
        /// names the row by an int rowId instead.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void RunSelectedRowFlowHandler(AbstractUserContext userContext, String reportViewContextId, String selectedRowFlowHandler, ReportRow row);


        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void RunRowFlowHandler(AbstractUserContext userContext, String reportViewContextId, String selectedRowFlowHandler, int rowId);

        /// <summary>
        /// Runs a flow for one row and returns a FlowExecutionStateInstruction; forUI is passed
        /// through unchanged with no default.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        FlowExecutionStateInstruction RunReportFlowLink(AbstractUserContext userContext, String reportViewContextId, String flowId, int rowId, bool forUI);

        /// <summary>
        /// Group form of RunReportFlowLink taking an int array of row ids instead of one row id,
        /// with the same forUI flag and return type.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        FlowExecutionStateInstruction RunReportFlowGroupAction(AbstractUserContext userContext, String reportViewContextId, String flowId, int[] rowIds, bool forUI);

        /// <summary>
        /// Addressed by registration id and folder id, so it is not forwarded. The parameter is
        /// spelled elementRegistrationtId, and that spelling is its wire element name.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ViewReportContext GetViewReportContext(AbstractUserContext userContext, string elementRegistrationtId, string folderId);

        /// <summary>
        /// Adds a DataPair array of filter values to GetViewReportContext.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ViewReportContext GetViewReportContextWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, DataPair[] filterValues);

        /// <summary>
        /// rowsperPage sets the page size, usePaging is a nullable bool so null is a legal value,
        /// and the filters and columns are passed in by the caller.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        PagedResultData GetPaginatedReportData(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex,
            int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns);
        /// <summary>
        /// Same as GetPaginatedReportData plus a trailing DataPair array of filter values.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        PagedResultData GetPaginatedReportDataWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex,
            int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns, DataPair[] filterValues);

        /// <summary>
        /// Addressed by a context id, so it is forwarded, unlike GetViewReportContext; it still
        /// takes a folderId.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ViewReportContext GetViewReportContextWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId);

        /// <summary>
        /// Takes reportId, folderId and an output type and returns an array of ReportTextOutput;
        /// GetTextOutputWithRTEFilters below returns the same type from a context id.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ReportTextOutput[] GetReportTextOutput(AbstractUserContext userContext, string reportId, string folderId, ReportTextOutputType type);


        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportTextOutput[] GetTextOutputWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, ReportTextOutputType type);

        /// <summary>
        /// Gets the output preview report.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="currentFolderId">The current folder id.</param>
        /// <param name="type">The type.</param>
        /// <returns>Virtual URL of output preview report</returns>
        /// <remarks>RepoViewContext is required</remarks>  
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String GetOutputReportUrl(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId, string host, OutputReportType type);

        /// <summary>
        /// Gets the output preview report.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportViewContextId">The report view context id.</param>
        /// <param name="currentFolderId">The current folder id.</param>
        /// <returns>OutputReportResultData type object contained reportName, reportUrl or reportMessage</returns>
        /// <remarks>RepoViewContext is required</remarks>   
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        OutputReportResultData GetOutputPreviewReport(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId);

        /// <summary>
        /// Gets the output preview report by cached report file key.
        /// </summary>
        /// <param name="key">cached report file key.</param>
        /// <returns>OutputReportResultData type object contained reportName, reportUrl or reportMessage</returns>
        [OperationContract]
        OutputReportResultData GetOutputPreviewReportByKey(String key);

        /// <summary>
        /// Saves by registration id and folder id and is not forwarded; SaveSnapshotWithRTEFilters
        /// below saves from a context id instead.
        /// </summary>
        [OperationContract]
        void SaveSnapshot(AbstractUserContext userContext, string elementRegistrationtID, string folderId, String snapshotName);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void SaveSnapshotWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, String snapshotName);

        /// <summary>
        /// Both date bounds are nullable, so either or both may be sent as null.
        /// </summary>
        [OperationContract]
        String[] GetReportSnapshotNames(AbstractUserContext userContext, String reportId, DateTime? fromDate, DateTime? toDate);

        /// <summary>
        /// Looks a snapshot up by report id and name and returns its ReportSnapshotContext;
        /// IsExistSnapshotName below takes the same pair.
        /// </summary>
        [OperationContract]
        ReportSnapshotContext GetSnapshotContext(AbstractUserContext userContext, string reportId, String snapshotName);

        [OperationContract]
        bool IsExistSnapshotName(AbstractUserContext userContext, String reportId, String snapshotName);

        /// <summary>
        /// useMatrix chooses between matrix and non-matrix subtotal definitions for the report.
        /// </summary>
        [OperationContract]
        SubCalcFieldDefinition[] GetChartSubtotals(AbstractUserContext userContext, String reportId, bool useMatrix);

        /// <summary>
        /// Of the tree queries only this one accepts a BaseElementRegistrationFilter; the three
        /// include flags and the nullable date range are shared with GetReportsWithMatrixForTree.
        /// </summary>
        [OperationContract]
        ReportForTree[] GetReportsForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filters);

        [OperationContract]
        ReportForTree[] GetReportsWithMatrixForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to);

        /// <summary>
        /// Narrows the tree to one folder and keeps only the snapshot flag and the nullable date
        /// range.
        /// </summary>
        [OperationContract]
        ReportForTree[] GetFolderReportsForTree(AbstractUserContext userContext, String folderId, bool includeSnapshots, DateTime? from, DateTime? to);

        /// <summary>
        /// Reports and matrices have separate chart-source calls with matching parameters;
        /// BuildChartsSourcesFromReport below works on one report and takes useMatrix instead.
        /// </summary>
        [OperationContract]
        ChartSourceForTree[] BuildChartsSourcesFromReports(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites);

        [OperationContract]
        ChartSourceForTree[] BuildChartsSourcesFromMatrices(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites);

        [OperationContract]
        ChartSourceForTree[] BuildChartsSourcesFromReport(AbstractUserContext userContext, string reportId, bool useMatrix);

        /// <summary>
        /// Addressed by reportId and folderId, with no context and no reply compression, unlike
        /// ComputeReportViewInfoMatrix.
        /// </summary>
        [OperationContract]
        Output ComputeMatrix(AbstractUserContext userContext, String reportId, String folderId);

        [OperationContract]
        Output GetAggregationOutput(AbstractUserContext userContext, string reportId, string folderId);

        /// <summary>
        /// Addressed by report id and folder id, with no context, and returns ViewReportResultData,
        /// unlike the context-based intersection calls above.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection);

        [OperationContract]
        [MethodCompressReply]
        ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection);

        /// <summary>
        /// Returns the fields available for the context's report as an array of ReportFieldInfo.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportFieldInfo[] GetFields(AbstractUserContext userContext, String reportViewContextId);

        /// <summary>
        /// Addressed by a full type name only, with no report or context id, so it is not
        /// forwarded.
        /// </summary>
        [OperationContract]
        AbstractDimension[] GetDimensionsForType(AbstractUserContext userContext, String fullTypeName);

        /// <summary>
        /// Returns a String, while CreateMatrixDimension below takes the same arguments and returns
        /// nothing.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String CreateAndEditMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void CreateMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension);

        /// <summary>
        /// Void; SaveReportAs below adds a name and a shared flag and returns a ReportViewContext.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void SaveReport(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportViewContext SaveReportAs(AbstractUserContext userContext, String reportViewContextId, String reportName, ReportViewConfiguration configuration, bool shared);

        /// <summary>
        /// Discards changes held for a context; DiscardDrillDownChanges below takes the same id
        /// alone.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void DiscardChanges(AbstractUserContext userContext, string reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void DiscardDrillDownChanges(AbstractUserContext userContext, string reportViewContextId);

        /// <summary>
        /// Takes a historicalValueSourceId string; GetReportSummaryBySnapshot below takes a
        /// nullable snapshot date range instead and has its reply compressed.
        /// </summary>
        [OperationContract]
        ReportSummary GetReportSummary(AbstractUserContext userContext, String folderId, String reportId, string historicalValueSourceId);

        [OperationContract]
        [MethodCompressReply]
        ReportSummary GetReportSummaryBySnapshot(AbstractUserContext userContext, String folderId, String reportId, DateTime? snapshotsFrom, DateTime? snapshotsTo);

        /// <summary>
        /// The column arrives as one String columInfo with an isCalculated flag, and a String comes
        /// back; AddColumns below takes typed ColumnInfo objects and returns ReportColumnInfo.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String AddColumn(AbstractUserContext userContext, String reportViewContextId, String columInfo, bool isCalculated);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportColumnInfo[] AddColumns(AbstractUserContext userContext, String reportViewContextId, ColumnInfo[] columnsInfo);

        /// <summary>
        /// Returns a String for one column; DeleteColumn and DeleteColumns then remove one id or an
        /// array of ids.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String EditColumn(AbstractUserContext userContext, string reportViewContextId, string columnId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void DeleteColumn(AbstractUserContext userContext, string reportViewContextId, string columnId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void DeleteColumns(AbstractUserContext userContext, string reportViewContextId, string[] columnIds);

        /// <summary>
        /// Returns a ReportViewInfo for the context and has its reply compressed.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        [MethodCompressReply]
        ReportViewInfo UpdateReportViewContextUserAccess(AbstractUserContext userContext, String reportViewContextId);



        /// <summary>
        /// Has no OperationContract attribute, so WCF does not expose it as a service operation; it
        /// can only be called on the implementing object and takes no user context.
        /// </summary>
        ReportDefinition GetReportDefinitionByContextId(String reportViewContextId);

        /// <summary>
        /// Passes one raw query string to an existing context and returns nothing.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ProcessQueryStringForReportContext(AbstractUserContext userContext, String reportViewContextId, String queryString);


        /// <summary>
        /// Returns FileData for a report id, handler id and folder id;
        /// ProcessReportContextForOutput below does the same from a context id and so is forwarded.
        /// </summary>
        [OperationContract]
        FileData ProcessReportForOutput(AbstractUserContext userContext, String reportId, String handlerId, String folderId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        FileData ProcessReportContextForOutput(AbstractUserContext userContext, String reportViewContextId, String handlerId);

        /// <summary>
        /// The default value of isHideFieldNameProperty applies only to callers that compile
        /// against this interface; it is not carried in the WCF message contract.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        String AdjustColumnProperties(AbstractUserContext userContext, String reportViewContextId, String columnId, bool isHideFieldNameProperty = false);

        /// <summary>
        /// Returns the runtime filters as DataPair values; GetRuntimeFiltersDisplayValue below
        /// returns RuntimeFilterInfo objects for the same context.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        DataPair[] GetRuntimeFiltersData(AbstractUserContext userContext, String reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        RuntimeFilterInfo[] GetRuntimeFiltersDisplayValue(AbstractUserContext userContext, String reportViewContextId);

        /// <summary>
        /// Takes a row id string and the DataPair values to write, and returns an array of
        /// ValidationIssue. Here the user context parameter is named context.
        /// </summary>
        [OperationContract]
		[ForwardCallToRepoViewContextCacheOwner]
		ValidationIssue[] ValidateAndSaveRow(AbstractUserContext context, string reportViewContextId, string rowId, DataPair[] valuesToUpdate);

        /// <summary>
        /// Both defaults, pageIndex 1 and isInDesignMode false, apply only to compiled callers;
        /// clients built from service metadata do not receive them.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        GridViewResultData GetGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false);

        /// <summary>
        /// Takes only an image id and returns raw bytes, with no report or context id, so it is not
        /// forwarded.
        /// </summary>
        [OperationContract]
        byte[] GetImageDataById(AbstractUserContext context, string imageId);

        /// <summary>
        /// Same as GetGridViewResultData plus an output type that defaults to Data for compiled
        /// callers; the drill-down variant below has the same parameters.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        GridViewResultData UpdateGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        GridViewResultData UpdateDrillDownGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data);

        /// <summary>
        /// Sends the whole ReportColumnInfo array; the order of the positions is read from it.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void UpdateColumnsPosition(AbstractUserContext userContext, string reportViewContextId, ReportColumnInfo[] columns);

        /// <summary>
        /// Reset and Clear below take identical arguments; only their names tell them apart.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ResetReportFilters(AbstractUserContext userContext, string reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void ClearReportFilters(AbstractUserContext userContext, string reportViewContextId);


        /// <summary>
        /// Narrows the runtime filter data to one column id.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        RuntimeFilterInfo[] GetRuntimeFilterDataByColumn(AbstractUserContext userContext, string reportViewContextId, string columnId);

        /// <summary>
        /// Takes a parentId and an array of expanded row ids; unlike the other grid calls its page
        /// index has no default.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        GridViewResultData GetHierarchicalViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, string parentId, int pageIndex, string[] expandedRows);

        /// <summary>
        /// Returns the current ReportViewContext for an id; GetReportViewData below adds a page
        /// index and output type.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportViewContext GetReportViewContextById(AbstractUserContext userContext, string reportViewContextId);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportViewContext GetReportViewData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType);

        /// <summary>
        /// Returns a ReportViewConfiguration built from the configuration and page index passed in;
        /// the drill-down variant below has the same parameters.
        /// </summary>
        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportViewConfiguration GetGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        ReportViewConfiguration GetDrillDownGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex);

        [OperationContract]
        [ForwardCallToRepoViewContextCacheOwner]
        void UpdateReportViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration);

        /// <summary>
        /// Takes a context id but, unlike the other context calls, carries no forwarding attribute;
        /// RemoveReportViewContextOwner below is the same.
        /// </summary>
        [OperationContract]
        bool IsReportViewContextCacheOwner(AbstractUserContext userContext, String reportViewContextId);


        [OperationContract]
        bool RemoveReportViewContextOwner(AbstractUserContext userContext, String reportViewContextId);
    }
}

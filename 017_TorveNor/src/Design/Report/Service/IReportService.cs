/*
 * Defines the WCF service contract through which a client drives a report designer session. Its
 * operations save and validate a report, edit its columns, filters, groups and sorting, and add
 * charts. They also build matrix dimensions, arrange cell and intersection templates, and fetch
 * previews and view data. Every operation takes an AbstractUserContext first, and nearly all then
 * take a reportContextId string naming the design context they act on. GetReportContext is the one
 * operation returning a DesignReportContext, and ReleaseDesignReportContext takes a context id
 * back. All but six operations carry ForwardCallToReporDesignerContextCacheOwner(true); those six
 * either take no reportContextId or are the two cache-owner queries at the end.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// ServiceContract marks this interface as a WCF contract, and only members with
    /// OperationContract become callable operations; every member here has that attribute. WCF
    /// requires operation names within one contract to be unique unless a Name is set on
    /// OperationContract. That is why related calls here use distinct names, such as SaveReport,
    /// SaveReportWithPreview and SaveReportWithPreviewAndComment, instead of overloads.
    /// </summary>
    [ServiceContract]
    public interface IReportService : IAuthenticatedService
    {
        /// <summary>
        /// The three save operations share the context id and differ only in the preview bytes,
        /// thumbnail bytes and comment they add, so a caller picks the one matching the data it
        /// holds.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SaveReport(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// preview and thumb travel inside the message as byte arrays, so their size counts against
        /// the binding's configured message size limits, and either may arrive as null.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SaveReportWithPreview(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SaveReportWithPreviewAndComment(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb, string comment);

        /// <summary>
        /// ValidateReport returns its outcome as a ReportValidationInfo object. Nothing in the
        /// contract ties it to the save operations, so the client decides whether to validate
        /// before saving.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportValidationInfo ValidateReport(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// SetReportSorting names its column by columnName, whereas SetColumnSorting further down
        /// names it by columnContextId; both take a SortOrder. Because SortOrder crosses the wire,
        /// any value added to the enum must also be known to clients, or deserializing that value
        /// fails.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetReportSorting(AbstractUserContext userContext, string reportContextId, string columnName, SortOrder order);

        /// <summary>
        /// GetDesignPreview, GetDisplayData, RefreshDesignPreview, GetDesignerTreeInfo and
        /// SearchDesignerTreeInfo are the five operations that carry MethodCompressReply. limitRows
        /// is nullable, so a client may send no limit value at all. fetchData is a flag that only
        /// this operation takes.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        [MethodCompressReply]
        DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows, bool fetchData);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        [MethodCompressReply]
        ReportDisplayData GetDisplayData(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// RefreshDesignPreview takes the same folder, context and nullable row limit as
        /// GetDesignPreview but no fetchData flag, and it returns the same DesignReportResultData
        /// type.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        [MethodCompressReply]
        DesignReportResultData RefreshDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows);

        /// <summary>
        /// GetReportContext has no forwarding attribute and no reportContextId parameter; it takes
        /// folderId and elementRegistrationtID instead and is the only operation that returns a
        /// DesignReportContext.
        /// </summary>
        [OperationContract]
        DesignReportContext GetReportContext(AbstractUserContext userContext, string folderId, string elementRegistrationtID, int? limitRows);

        /// <summary>
        /// Sorting arrives as DataPair pairs, and grouping and column order arrive as string
        /// arrays. GetDesignerGridViewResultData and UpdateDesignerGridViewResultData use the same
        /// three shapes under the names sorting, grouping and columnOrder.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportViewContext BuildReportViewContext(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows, DataPair[] sort, string[] groups, string[] columnOrder);

        /// <summary>
        /// AddFilterToReport takes a filterID and a name and returns a string.
        /// RemoveFilterFromReport, UpdateFilterName, MakeFilterRuntimeEditable and
        /// GetFilterRuntimeEditable address a filter by a filterContextID instead.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddFilterToReport(AbstractUserContext userContext, string reportContextId, string filterID, string name);

        /// <summary>
        /// AddColumnAndDataSourceToReport names the data source both by registration id and by
        /// name. AddColumnToReport further down takes only the column name and the data source
        /// name.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddColumnAndDataSourceToReport(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceRegistrationId, string dataSourceName);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void RemoveFilterFromReport(AbstractUserContext userContext, string reportContextId, string filterContextID);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateFilterName(AbstractUserContext userContext, string reportContextId, string filterContextID, string newTitle);

        /// <summary>
        /// GetAvailableElementsForReport narrows its lookup with a folderID as well as the context.
        /// GetCalculatedColumnTypes and GetDataSources take the context alone, and all three return
        /// ReportElementInfo arrays.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportElementInfo[] GetAvailableElementsForReport(AbstractUserContext userContext, string reportContextId, string folderID);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportElementInfo[] GetCalculatedColumnTypes(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// In WCF a parameter name becomes the element name in the message, so renaming
        /// repoortContextId here changes the wire format for clients built against this contract.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportElementInfo[] SearchCalculatedColumns(AbstractUserContext userContext, string repoortContextId, string searchCriteria);

        /// <summary>
        /// GetDataSourceFields returns ReportFieldInfo entries for one element registration.
        /// AddColumnsToReport and UpdateColumnsOnReport accept this same type.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportFieldInfo[] GetDataSourceFields(AbstractUserContext userContext, string reportContextId, string elementRegistrationId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportElementInfo[] GetDataSources(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// FindSubFoldersWithConfigurations returns Folder objects from the folder service
        /// namespace, scoped by the given folderID as well as the design context.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string reportContextId, string folderID);

        /// <summary>
        /// GetColumns and GetColumnByContextId return ReportColumnInfo, while GetColumnsForReport
        /// and SearchReportColumn return ReportFieldInfo. The contract treats these as two separate
        /// types.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportColumnInfo[] GetColumns(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// GetMissingFields returns bare strings rather than field info objects.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string[] GetMissingFields(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportColumnInfo GetColumnByContextId(AbstractUserContext userContext, string reportContextId, string columnContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportFieldInfo[] GetColumnsForReport(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportFieldInfo[] SearchReportColumn(AbstractUserContext userContext, string reportContextId, string searchCriteria);

        /// <summary>
        /// AddColumnToReport adds one column by name and AddColumnsToReport adds a batch of
        /// ReportFieldInfo in one call. UpdateColumnsOnReport adds and removes columns in a single
        /// round trip, with the removals given as strings.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddColumnToReport(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceName);
        
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void AddColumnsToReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] fieldInfos);

        /// <summary>
        /// As with repoortContextId, the parameter name columnContectId is part of the message, so
        /// renaming it changes the wire format.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateColumnTitle(AbstractUserContext userContext, string reportContextId, string columnContectId, string newTitle);

        /// <summary>
        /// The width is a bare double whose unit the signature does not state.
        /// UpdateDesignerGridViewResultData carries a separate usePercentageWidthUnit flag for its
        /// widths.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateColumnWidth(AbstractUserContext userContext, string reportContextId, string columnContextId, double width);

        /// <summary>
        /// UpdateColumnsVisisbleOrder sends the whole ordering as one array of column context ids
        /// rather than moving one column at a time.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateColumnsVisisbleOrder(AbstractUserContext userContext, string reportContextId, string[] columnsContextIDs);

        /// <summary>
        /// A column can be removed by name and data source, by one context id, or by an array of
        /// context ids. These are three separate operations because a WCF contract cannot overload
        /// one name.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void RemoveColumn(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceName);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void RemoveColumnByColumnContextId(AbstractUserContext userContext, string reportContextId, string columnContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void RemoveColumnsByColumnContextId(AbstractUserContext userContext, string reportContextId, string[] columnsContextId);

        /// <summary>
        /// UpdateGroupedColumns sends the grouping as a string array, and GetGroupedColumns returns
        /// one in the same shape.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateGroupedColumns(AbstractUserContext userContext, string reportContextId, string[] groupedColumns);

        /// <summary>
        /// SetColumnSorting takes a SortOrder for a column. SetPrimarySorting takes only the column
        /// context id and no order.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetColumnSorting(AbstractUserContext userContext, string reportContextId, string columnContextId, SortOrder sortOrder);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetPrimarySorting(AbstractUserContext userContext, string reportContextId, string columnContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string[] GetGroupedColumns(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        InlineField[] GetCalculatedFieldsForReport(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// Both AddCalculatedColumnByTypeToReport and ReplaceDateColumn take a calcColumnTypeName
        /// string.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddCalculatedColumnByTypeToReport(AbstractUserContext userContext, string reportContextId, string calcColumnTypeName);

        /// <summary>
        /// UpdateInlineMergeFieldData is forwarded and takes the reportContextId. Its counterpart
        /// GetInlineMergeFieldData takes only the column context id and has no forwarding
        /// attribute.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateInlineMergeFieldData(AbstractUserContext userContext, string reportContextId, string columnContextId, string mergeText);

        [OperationContract]
        string GetInlineMergeFieldData(AbstractUserContext userContext, string columnContextId);

        /// <summary>
        /// AddChart takes a whole definition in one call: a title, a ChartType, a
        /// SubCalcFieldDefinition array and a legend name, and it returns nothing. The typed
        /// Add...Chart operations below take only the context and return a string.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void AddChart(AbstractUserContext userContext, string reportContextId, string title, ChartType chartType, SubCalcFieldDefinition[] fieldsDefinition, string legendName);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void RemoveChart(AbstractUserContext userContext, string reportContextId, string chartContextId);

        /// <summary>
        /// CanUseCharts returns a boolean for the context. Nothing in the contract makes AddChart
        /// or the Add...Chart operations depend on its answer.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        bool CanUseCharts(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ChartInfo[] GetChartInfo(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// Each chart kind has its own Add...Chart operation that takes only the context, sixteen
        /// in all, from AddAreasChart to AddRingChart. Adding a kind therefore means a new
        /// operation in this contract, in every implementation and in every client proxy.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddAreasChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddBubblesChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddBarsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddSimpleBarsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddMixedBarsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddStackedBarsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddWinLossBarsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddBulletChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddColumnsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddDotsChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddLinesChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddPiesChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddGaugesChart(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// AddCounterChart and AddCountersChart are two distinct operations whose names differ by a
        /// single letter.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddCounterChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddCountersChart(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddRingChart(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// UpdateClientData and UpdateReportViews take identical parameters, a context id and a
        /// ReportClientData, and both return nothing.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateClientData(AbstractUserContext userContext, string reportContextId, ReportClientData data);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateReportViews(AbstractUserContext userContext, string reportContextId, ReportClientData data);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetReportSQLText(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// MakeFilterRuntimeEditable and GetFilterRuntimeEditable set and read a boolean for the
        /// same filterContextID.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void MakeFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID, bool isRuntimeEditable);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        bool GetFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID);

        /// <summary>
        /// GetEntityDescription takes an entity type and id as strings. Like GetReportContext, it
        /// takes no report context and has no forwarding attribute.
        /// </summary>
        [OperationContract]
        string GetEntityDescription(AbstractUserContext userContext, string entityType, string entityID);

        /// <summary>
        /// GetDesignerTreeInfo browses by folderID and SearchDesignerTreeInfo searches by
        /// searchCriteria. Both narrow their results by a ReportElementType, and both compress
        /// their replies.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        [MethodCompressReply]
        ReportDesignerFolderInfo GetDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string folderID, ReportElementType nodesType);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        [MethodCompressReply]
        ReportDesignerFolderInfo SearchDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string searchCriteria, ReportElementType nodesType);

        /// <summary>
        /// GetMatrixDefinition and UpdateMatrixDefinition exchange the whole MatrixDefinition
        /// object. The Add, Set, Move and Remove matrix operations below instead address single
        /// elements by id or flag.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        MatrixDefinition GetMatrixDefinition(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateMatrixDefinition(AbstractUserContext userContext, string reportContextId, MatrixDefinition matrixDefinition);

        /// <summary>
        /// ComputeMatrix returns an Output object for the context, bounded by the nullable
        /// limitRows.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        Output ComputeMatrix(AbstractUserContext userContext, string reportContextId, int? limitRows);

        /// <summary>
        /// GetMatrixElementEditContext, GetPercentDimensionEditContext and
        /// GetTotalDimensionEditContext share one signature, a context id and a dimension context
        /// id returning a string, and differ only in name.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetMatrixElementEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetPercentDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetTotalDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId);

        /// <summary>
        /// GetMatrixIntersectionData and GetAggregationIntersectionData take the same
        /// IntersectionData and nullable row limit and return the same ViewReportResultData type.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows);

        /// <summary>
        /// AddMatrixChildElement takes a parentId. AddMatrixRowDimension and
        /// AddMatrixColumnDimension take a type string, while the dimension operations after them
        /// take a forRow flag.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddMatrixChildElement(AbstractUserContext userContext, string reportContextId, string parentId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddMatrixRowDimension(AbstractUserContext userContext, string reportContextId, string type);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddMatrixColumnDimension(AbstractUserContext userContext, string reportContextId, string type);

        /// <summary>
        /// Eight Add...Dimension operations take a forRow flag and return a string: All, Label,
        /// Field, Date, Aging, NumericRange, SummarizedValue and Calculated.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddAllDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddLabelDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddFieldDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddDateDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddAgingDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddNumericRangeDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddSummarizedValueDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddCalculatedDimension(AbstractUserContext userContext, string reportContextId, bool forRow);

        /// <summary>
        /// RemoveMatrixElement and MoveMatrixElement return a boolean, which callers should check.
        /// The direction of a move is the up flag.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        bool RemoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId);

        /// <summary>
        /// SetDimensionPercentage and SetDimensionTotal take a dimensionId and an enable flag.
        /// SetMatrixTotal takes a forRow flag and no element id.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetDimensionPercentage(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enable);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetDimensionTotal(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enable);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetMatrixTotal(AbstractUserContext userContext, string reportContextId, bool forRow, bool enable);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        bool MoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId, bool up);

        /// <summary>
        /// GetEditContext carries the forwarding attribute even though it takes only an id and no
        /// reportContextId. The three GetEditContextFor... operations below each take a report
        /// context.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetEditContext(AbstractUserContext userContext, string id);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetEditContextForFilter(AbstractUserContext userContext, string reportContextId, string filterId);

        // Slots/Fields.
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetEditContextForField(AbstractUserContext userContext, string reportContextId, string fieldId);

        // Charts.
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string GetEditContextForChart(AbstractUserContext userContext, string reportContextId, string chartId);

        /// <summary>
        /// GetCellTemplate takes no isSummaryTemplate flag, whereas GetTableTemplate below does.
        /// SetReportCellSummaryTemplate sends a whole TableTemplate back.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        TableTemplate GetCellTemplate(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// The four Add...CellTemplate operations address a cell by integer row and column and
        /// return a string.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddTextCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddFieldCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddImageCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddSpacerCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column);

        /// <summary>
        /// AddIntersectionTemplate takes the same row and column as the plain cell operations, plus
        /// an AddTemplateType and an isSummaryTemplate flag.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string AddIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, AddTemplateType addTemplateType, bool isSummaryTemplate);

        /// <summary>
        /// Each Edit, Insert, Move, ChangeIndex and Delete template operation has an Intersection
        /// twin that takes the same arguments plus isSummaryTemplate, so changes to one usually
        /// need a matching change to the other.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column);

        /// <summary>
        /// The CellData variants add an index inside the cell to the row and column.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditIntersectionTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditIntersectionTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string EditIntersectionTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void InsertSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void InsertIntersectionSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow, bool isSummaryTemplate);

        /// <summary>
        /// MoveCellTemplate takes a source and a target cell as four separate coordinates.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void MoveCellTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void MoveIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate);

        /// <summary>
        /// ChangeCellDataTemplateIndex works within one cell, given once by row and column, using
        /// fromIndex and toIndex. MoveCelDataTemplate takes a source index with source and target
        /// cells but no target index.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void ChangeCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void ChangeIntersectionCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex, bool isSummaryTemplate);

        /// <summary>
        /// MoveCelDataTemplate lists fromIndex before fromRow and fromColumn, while
        /// DeleteCellDataTemplate lists index after row and column, so callers must follow each
        /// signature's own order.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void MoveCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void MoveIntersectionCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void DeleteCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void DeleteIntersectionCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void SetReportCellSummaryTemplate(AbstractUserContext userContext, string reportContextId, TableTemplate template);

        /// <summary>
        /// ComputeCellTemplateOutput returns ReportCells for the context, bounded by the nullable
        /// limitRows.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        ReportCells ComputeCellTemplateOutput(AbstractUserContext userContext, string reportContextId, int? limitRows);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        TableTemplate GetTableTemplate(AbstractUserContext userContext, string reportContextId, bool isSummaryTemplate);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void ReleaseDesignReportContext(AbstractUserContext userContext, string reportContextId);

        /// <summary>
        /// SaveReportProperties returns a string, unlike the three Save operations at the top,
        /// which return nothing.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string SaveReportProperties(AbstractUserContext userContext, string reportContextId, ReportPropertyData reportPropertyData);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void ReplaceDateColumn(AbstractUserContext userContext, string reportContextId, string columnToReplaceId, string calcColumnTypeName);

        /// <summary>
        /// GetDataDescriptions takes a path and returns DataDescription objects.
        /// GetCalculatedDataDescriptions and GetReportImagesDataDescriptions take only the context
        /// and return plain strings.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string reportContextId, string path);

        /// <summary>
        /// GetReportExampleQueryParameters takes a reportId rather than a reportContextId and has
        /// no forwarding attribute.
        /// </summary>
        [OperationContract]
        string[] GetReportExampleQueryParameters(AbstractUserContext userContext, string reportId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string[] GetCalculatedDataDescriptions(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        string[] GetReportImagesDataDescriptions(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        void UpdateColumnsOnReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] columnsToAdd, string[] columnsToRemove);

        /// <summary>
        /// These two grid operations take limitRows as a plain int, so unlike the nullable limits
        /// elsewhere a client must always send a number.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        GridViewResultData GetDesignerGridViewResultData(AbstractUserContext userContext, string reportContextId, string folderId, int limitRows, DataPair[] sorting, string[] grouping, string[] columnOrder);

        /// <summary>
        /// UpdateDesignerGridViewResultData adds usePercentageWidthUnit and a DataPair array of
        /// column widths to the arguments of GetDesignerGridViewResultData.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        GridViewResultData UpdateDesignerGridViewResultData(AbstractUserContext userContext, string reportContextId, string folderId, int limitRows, DataPair[] sorting, string[] grouping, string[] columnOrder, bool usePercentageWidthUnit, DataPair[] columnWidth);

        /// <summary>
        /// GetReportDesignerColumnsViewData returns a DesignTileData and
        /// GetReportDesignerTilesViewData returns a Tile array. Both take a folder and a nullable
        /// row limit.
        /// </summary>
        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        DesignTileData GetReportDesignerColumnsViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows);

        [OperationContract]
        [ForwardCallToReporDesignerContextCacheOwner(true)]
        Tile[] GetReportDesignerTilesViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows);

        /// <summary>
        /// IsReportDefinitionCacheOwner and RemoveReportDefinitionCacheOwner are the only
        /// operations that take a reportContextId without carrying
        /// ForwardCallToReporDesignerContextCacheOwner, and both return a boolean.
        /// </summary>
        [OperationContract]
        bool IsReportDefinitionCacheOwner(AbstractUserContext userContext, string reportContextId);

        [OperationContract]
        bool RemoveReportDefinitionCacheOwner(AbstractUserContext userContext, string reportContextId);
    }
}

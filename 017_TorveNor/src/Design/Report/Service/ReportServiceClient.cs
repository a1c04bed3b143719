/*
 * Forwards each IReportService operation over REST to the report service at the URL given to the
 * constructor. Every method follows one pattern: join ServiceBaseUrl from the authenticated base
 * client with a fixed path segment, wrap each argument in a RestParameter under its parameter
 * name, and pass both to RestServiceHelper.Call. Methods with a result use Call<T> with their
 * declared return type, and void methods use the untyped overload. The class keeps no state of its
 * own between calls, so everything a call depends on travels in its own arguments, chiefly the
 * user context and the report context id.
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
using TorveNor.Utilities.RESTServices;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// REST proxy of IReportService for calling the service on another server of the cluster (e.g. the
    /// server that holds a context). Each call posts its named parameters to
    /// ServiceBaseUrl + "/API/ReportService/JS/" + the method name.
    /// </summary>
    public class ReportServiceClient : BaseAuthenticatedRestServiceClient, IReportService
    {
        /// <summary>
        /// Hands the URL straight to the base client. Every method reads ServiceBaseUrl from there,
        /// so this value fixes which server all calls reach.
        /// </summary>
        public ReportServiceClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Posts only the two identifying parameters and reads no reply. SaveReportWithPreview and
        /// SaveReportWithPreviewAndComment are separate endpoints that add more arguments.
        /// </summary>
        public void SaveReport(AbstractUserContext userContext, string reportContextId)
        {
            // The URL is rebuilt on every call from the current ServiceBaseUrl. The literal
            // segment has to equal the remote method name exactly, because the path alone picks
            // the endpoint.
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SaveReport";
            // Each key is a string literal, so renaming a C# parameter leaves the key sent to the
            // service unchanged. The array follows the order of the method signature.
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            // Uses the non-generic overload, so no reply is turned into a value here.
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Same as SaveReport plus the preview and thumb byte arrays, passed through as given. Null
        /// arrays are forwarded without a check.
        /// </summary>
        public void SaveReportWithPreview(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SaveReportWithPreview";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("preview", preview),
                new RestParameter("thumb", thumb),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Adds a comment string as a fifth parameter to the SaveReportWithPreview body. The three
        /// save variants are separate endpoints, not one endpoint with optional arguments.
        /// </summary>
        public void SaveReportWithPreviewAndComment(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb, string comment)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SaveReportWithPreviewAndComment";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("preview", preview),
                new RestParameter("thumb", thumb),
                new RestParameter("comment", comment),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// The only call in the save group that returns something: the reply is read as
        /// ReportValidationInfo through Call&lt;T&gt;.
        /// </summary>
        public ReportValidationInfo ValidateReport(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ValidateReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            // The type argument has to match the interface's return type, because this value is
            // returned to the caller directly.
            return RestServiceHelper.Call<ReportValidationInfo>(url, parameters);
        }

        /// <summary>
        /// Names the column by its name and sends the SortOrder enum under the key order.
        /// SetColumnSorting instead names the column by context id and uses the key sortOrder.
        /// </summary>
        public void SetReportSorting(AbstractUserContext userContext, string reportContextId, string columnName, SortOrder order)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetReportSorting";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnName", columnName),
                new RestParameter("order", order),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// limitRows is nullable and is sent even when null, so the row cap is left to the service.
        /// fetchData is forwarded as given, and folderId is placed before reportContextId.
        /// </summary>
        public DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows, bool fetchData)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDesignPreview";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("limitRows", limitRows),
                new RestParameter("fetchData", fetchData),
            };
            return RestServiceHelper.Call<DesignReportResultData>(url, parameters);
        }

        /// <summary>
        /// Sends only the report context id, with no folder or row limit as the preview calls send,
        /// and reads back ReportDisplayData.
        /// </summary>
        public ReportDisplayData GetDisplayData(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDisplayData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ReportDisplayData>(url, parameters);
        }

        /// <summary>
        /// Has the same arguments as GetDesignPreview except fetchData, posts to its own endpoint,
        /// and returns the same DesignReportResultData type.
        /// </summary>
        public DesignReportResultData RefreshDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RefreshDesignPreview";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<DesignReportResultData>(url, parameters);
        }

        /// <summary>
        /// Starts from a folder and an element registration id instead of an existing report
        /// context id, and returns a DesignReportContext. The key is the literal
        /// elementRegistrationtID, so it has to be kept character for character.
        /// </summary>
        public DesignReportContext GetReportContext(AbstractUserContext userContext, string folderId, string elementRegistrationtID, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("elementRegistrationtID", elementRegistrationtID),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<DesignReportContext>(url, parameters);
        }

        /// <summary>
        /// Sends the layout as three arrays: sort as DataPair entries, and groups and columnOrder
        /// as strings. Each array goes out whole, nulls included, and the reply is read as
        /// ReportViewContext.
        /// </summary>
        public ReportViewContext BuildReportViewContext(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows, DataPair[] sort, string[] groups, string[] columnOrder)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/BuildReportViewContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("limitRows", limitRows),
                new RestParameter("sort", sort),
                new RestParameter("groups", groups),
                new RestParameter("columnOrder", columnOrder),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Adds a filter named by filterID with a display name and returns the string the service
        /// sends back. RemoveFilterFromReport and UpdateFilterName take a filterContextID rather
        /// than this filterID.
        /// </summary>
        public string AddFilterToReport(AbstractUserContext userContext, string reportContextId, string filterID, string name)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddFilterToReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterID", filterID),
                new RestParameter("name", name),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Differs from AddColumnToReport only by the extra dataSourceRegistrationId, which is sent
        /// before dataSourceName. It also returns a string.
        /// </summary>
        public string AddColumnAndDataSourceToReport(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceRegistrationId, string dataSourceName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddColumnAndDataSourceToReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnName", columnName),
                new RestParameter("dataSourceRegistrationId", dataSourceRegistrationId),
                new RestParameter("dataSourceName", dataSourceName),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Removes a filter by filterContextID and returns nothing, so the caller gets no return
        /// value saying whether a filter matched.
        /// </summary>
        public void RemoveFilterFromReport(AbstractUserContext userContext, string reportContextId, string filterContextID)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveFilterFromReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterContextID", filterContextID),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the new text under the key newTitle, the same key UpdateColumnTitle uses for
        /// columns.
        /// </summary>
        public void UpdateFilterName(AbstractUserContext userContext, string reportContextId, string filterContextID, string newTitle)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateFilterName";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterContextID", filterContextID),
                new RestParameter("newTitle", newTitle),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// The folder travels under the key folderID with a capital ID, unlike the folderId key in
        /// the preview calls. Each key is sent exactly as written.
        /// </summary>
        public ReportElementInfo[] GetAvailableElementsForReport(AbstractUserContext userContext, string reportContextId, string folderID)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetAvailableElementsForReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderID", folderID),
            };
            return RestServiceHelper.Call<ReportElementInfo[]>(url, parameters);
        }

        /// <summary>
        /// Sends no search text and reads every calculated column type as ReportElementInfo.
        /// SearchCalculatedColumns is the filtered form.
        /// </summary>
        public ReportElementInfo[] GetCalculatedColumnTypes(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetCalculatedColumnTypes";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ReportElementInfo[]>(url, parameters);
        }

        /// <summary>
        /// The context id travels under the literal key repoortContextId instead of
        /// reportContextId, so both the C# parameter and the key differ from the other methods.
        /// searchCriteria is forwarded unchanged.
        /// </summary>
        public ReportElementInfo[] SearchCalculatedColumns(AbstractUserContext userContext, string repoortContextId, string searchCriteria)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SearchCalculatedColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("repoortContextId", repoortContextId),
                new RestParameter("searchCriteria", searchCriteria),
            };
            return RestServiceHelper.Call<ReportElementInfo[]>(url, parameters);
        }

        /// <summary>
        /// Returns ReportFieldInfo entries for one data source, named by elementRegistrationId,
        /// within the given report context.
        /// </summary>
        public ReportFieldInfo[] GetDataSourceFields(AbstractUserContext userContext, string reportContextId, string elementRegistrationId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDataSourceFields";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("elementRegistrationId", elementRegistrationId),
            };
            return RestServiceHelper.Call<ReportFieldInfo[]>(url, parameters);
        }

        /// <summary>
        /// Sends no folder argument and returns ReportElementInfo, the same element type
        /// GetAvailableElementsForReport returns.
        /// </summary>
        public ReportElementInfo[] GetDataSources(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDataSources";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ReportElementInfo[]>(url, parameters);
        }

        /// <summary>
        /// The only method that returns Folder[]. It posts the report context id and folderID and
        /// reads the reply through Call&lt;Folder[]&gt;.
        /// </summary>
        public Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string reportContextId, string folderID)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/FindSubFoldersWithConfigurations";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderID", folderID),
            };
            return RestServiceHelper.Call<Folder[]>(url, parameters);
        }

        /// <summary>
        /// Returns ReportColumnInfo entries. GetColumnsForReport calls a different endpoint and
        /// returns ReportFieldInfo, so the two results are not interchangeable.
        /// </summary>
        public ReportColumnInfo[] GetColumns(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ReportColumnInfo[]>(url, parameters);
        }

        /// <summary>
        /// Returns plain strings rather than field objects. Whatever Call&lt;string[]&gt; produces,
        /// including null, is passed straight to the caller.
        /// </summary>
        public string[] GetMissingFields(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetMissingFields";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string[]>(url, parameters);
        }

        /// <summary>
        /// Looks up one column by columnContextId and returns a single ReportColumnInfo rather than
        /// an array.
        /// </summary>
        public ReportColumnInfo GetColumnByContextId(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetColumnByContextId";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
            };
            return RestServiceHelper.Call<ReportColumnInfo>(url, parameters);
        }

        /// <summary>
        /// Returns ReportFieldInfo, the same element type that SearchReportColumn returns and that
        /// AddColumnsToReport accepts.
        /// </summary>
        public ReportFieldInfo[] GetColumnsForReport(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetColumnsForReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ReportFieldInfo[]>(url, parameters);
        }

        /// <summary>
        /// Filtered form of GetColumnsForReport. searchCriteria is sent as it is, with no trimming
        /// or empty check here, so an empty string reaches the service.
        /// </summary>
        public ReportFieldInfo[] SearchReportColumn(AbstractUserContext userContext, string reportContextId, string searchCriteria)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SearchReportColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("searchCriteria", searchCriteria),
            };
            return RestServiceHelper.Call<ReportFieldInfo[]>(url, parameters);
        }

        /// <summary>
        /// Adds one column by name and data source name and returns the string the service sends
        /// back. AddColumnsToReport is the batch form and returns nothing.
        /// </summary>
        public string AddColumnToReport(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddColumnToReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnName", columnName),
                new RestParameter("dataSourceName", dataSourceName),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts the whole ReportFieldInfo array in one request and reads no reply, so partial
        /// success is not reported through this method.
        /// </summary>
        public void AddColumnsToReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] fieldInfos)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddColumnsToReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fieldInfos", fieldInfos),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// The column id is sent under the literal key columnContectId, which differs from the
        /// columnContextId key used by UpdateColumnWidth and the other column calls.
        /// </summary>
        public void UpdateColumnTitle(AbstractUserContext userContext, string reportContextId, string columnContectId, string newTitle)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateColumnTitle";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContectId", columnContectId),
                new RestParameter("newTitle", newTitle),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// width is a double forwarded without a range check, so zero or a negative width reaches
        /// the service as given.
        /// </summary>
        public void UpdateColumnWidth(AbstractUserContext userContext, string reportContextId, string columnContextId, double width)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateColumnWidth";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
                new RestParameter("width", width),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// columnsContextIDs is posted in the caller's order, with any duplicates or omissions
        /// included. The path segment keeps the method's spelling, UpdateColumnsVisisbleOrder.
        /// </summary>
        public void UpdateColumnsVisisbleOrder(AbstractUserContext userContext, string reportContextId, string[] columnsContextIDs)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateColumnsVisisbleOrder";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnsContextIDs", columnsContextIDs),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Identifies the column by name plus data source name, the same pair AddColumnToReport
        /// takes, rather than by context id.
        /// </summary>
        public void RemoveColumn(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnName", columnName),
                new RestParameter("dataSourceName", dataSourceName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Removes one column by its context id. RemoveColumnsByColumnContextId is the array form
        /// at its own endpoint.
        /// </summary>
        public void RemoveColumnByColumnContextId(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveColumnByColumnContextId";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Removes columns in a batch by context id. The key is columnsContextId, which differs in
        /// plural and case from the other column id keys.
        /// </summary>
        public void RemoveColumnsByColumnContextId(AbstractUserContext userContext, string reportContextId, string[] columnsContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveColumnsByColumnContextId";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnsContextId", columnsContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Posts the full groupedColumns array in one request. GetGroupedColumns returns a string
        /// array from its own endpoint.
        /// </summary>
        public void UpdateGroupedColumns(AbstractUserContext userContext, string reportContextId, string[] groupedColumns)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateGroupedColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("groupedColumns", groupedColumns),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sorts one column named by context id and sends the direction under sortOrder, whereas
        /// SetReportSorting uses the key order.
        /// </summary>
        public void SetColumnSorting(AbstractUserContext userContext, string reportContextId, string columnContextId, SortOrder sortOrder)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetColumnSorting";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
                new RestParameter("sortOrder", sortOrder),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends only a column context id with no SortOrder, so this request carries no direction.
        /// </summary>
        public void SetPrimarySorting(AbstractUserContext userContext, string reportContextId, string columnContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetPrimarySorting";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Reads string[] through Call&lt;string[]&gt;. This client caches no grouping, so every
        /// call goes to the service.
        /// </summary>
        public string[] GetGroupedColumns(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetGroupedColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string[]>(url, parameters);
        }

        /// <summary>
        /// The only method typed with InlineField. The array is read from the reply through
        /// Call&lt;InlineField[]&gt;.
        /// </summary>
        public InlineField[] GetCalculatedFieldsForReport(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetCalculatedFieldsForReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<InlineField[]>(url, parameters);
        }

        /// <summary>
        /// Picks the calculated column by calcColumnTypeName, the same key ReplaceDateColumn uses,
        /// and returns the string the service sends back.
        /// </summary>
        public string AddCalculatedColumnByTypeToReport(AbstractUserContext userContext, string reportContextId, string calcColumnTypeName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddCalculatedColumnByTypeToReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("calcColumnTypeName", calcColumnTypeName),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts mergeText for one column within the report context. GetInlineMergeFieldData, by
        /// contrast, sends no reportContextId.
        /// </summary>
        public void UpdateInlineMergeFieldData(AbstractUserContext userContext, string reportContextId, string columnContextId, string mergeText)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateInlineMergeFieldData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnContextId", columnContextId),
                new RestParameter("mergeText", mergeText),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Only the user context and columnContextId are posted, so nothing in this request ties
        /// the lookup to a report context.
        /// </summary>
        public string GetInlineMergeFieldData(AbstractUserContext userContext, string columnContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetInlineMergeFieldData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("columnContextId", columnContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Unlike the per-kind Add...Chart methods, this one sends the ChartType, a title, the
        /// SubCalcFieldDefinition array and legendName explicitly, and returns nothing.
        /// </summary>
        public void AddChart(AbstractUserContext userContext, string reportContextId, string title, ChartType chartType, SubCalcFieldDefinition[] fieldsDefinition, string legendName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("title", title),
                new RestParameter("chartType", chartType),
                new RestParameter("fieldsDefinition", fieldsDefinition),
                new RestParameter("legendName", legendName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Removes a chart by chartContextId and reads no reply, so a missing chart is not reported
        /// through a return value.
        /// </summary>
        public void RemoveChart(AbstractUserContext userContext, string reportContextId, string chartContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("chartContextId", chartContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Returns a bool read through Call&lt;bool&gt;. Nothing is cached, so the check goes to
        /// the service on every call.
        /// </summary>
        public bool CanUseCharts(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/CanUseCharts";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// The only call typed with ChartInfo; it reads ChartInfo[] for the report context.
        /// </summary>
        public ChartInfo[] GetChartInfo(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetChartInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<ChartInfo[]>(url, parameters);
        }

        /// <summary>
        /// First of the per-kind chart adders. Only the user context and report context id are
        /// posted, so the chart kind is given by the endpoint segment alone, and a string comes
        /// back.
        /// </summary>
        public string AddAreasChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddAreasChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Has the same two parameters and string result as AddAreasChart; only the path segment
        /// names a different kind.
        /// </summary>
        public string AddBubblesChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddBubblesChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts to AddBarsChart. The simple, mixed, stacked and win-loss bar variants below are
        /// separate endpoints, not options of this one.
        /// </summary>
        public string AddBarsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddBarsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same shape as AddBarsChart. Only the AddSimpleBarsChart segment differs, so the service
        /// tells the two apart by path.
        /// </summary>
        public string AddSimpleBarsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddSimpleBarsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sends no series or field settings, unlike AddChart; the request carries just the two
        /// identifiers to AddMixedBarsChart.
        /// </summary>
        public string AddMixedBarsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddMixedBarsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Has the same request body as the other bar adders. The reply string from
        /// Call&lt;string&gt; is returned without a check.
        /// </summary>
        public string AddStackedBarsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddStackedBarsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// The segment literal is the only thing that picks this kind, so it has to match the
        /// service's method name exactly.
        /// </summary>
        public string AddWinLossBarsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddWinLossBarsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts the user context and report context id to AddBulletChart. A null reportContextId
        /// is forwarded without a check.
        /// </summary>
        public string AddBulletChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddBulletChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Adds a chart through the AddColumnsChart segment. AddColumnToReport and
        /// AddColumnsToReport change report columns through other endpoints.
        /// </summary>
        public string AddColumnsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddColumnsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Has the same body as every per-kind adder. Whatever Call&lt;string&gt; yields is
        /// returned unchanged.
        /// </summary>
        public string AddDotsChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddDotsChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts to AddLinesChart with no chart options, so no title or fields are set in this
        /// request, unlike AddChart.
        /// </summary>
        public string AddLinesChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddLinesChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Per-kind adder for the AddPiesChart segment that returns a string. Charts are removed
        /// through RemoveChart using a chartContextId.
        /// </summary>
        public string AddPiesChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddPiesChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same shape as the other adders, posted to AddGaugesChart. No ChartType value is sent,
        /// unlike AddChart.
        /// </summary>
        public string AddGaugesChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddGaugesChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// AddCounterChart and the plural AddCountersChart below are two separate endpoints with
        /// identical parameters; only the segment tells them apart.
        /// </summary>
        public string AddCounterChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddCounterChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Plural form of AddCounterChart with the same request body, so swapping the two literals
        /// would swap which endpoint each method calls.
        /// </summary>
        public string AddCountersChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddCountersChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Last per-kind adder; like the others it returns the string read through
        /// Call&lt;string&gt; from its segment, AddRingChart.
        /// </summary>
        public string AddRingChart(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddRingChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts a whole ReportClientData object under the key data. UpdateReportViews sends the
        /// same type and key to another endpoint, so only the segment separates the two.
        /// </summary>
        public void UpdateClientData(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateClientData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("data", data),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Same arguments as UpdateClientData but a different endpoint. Every ReportClientData
        /// member is sent, including flags the caller left at false.
        /// </summary>
        public void UpdateReportViews(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateReportViews";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("data", data),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Returns the report's SQL as a string read through Call&lt;string&gt;; nothing here
        /// formats or checks it.
        /// </summary>
        public string GetReportSQLText(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportSQLText";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sets the flag for one filter named by filterContextID. GetFilterRuntimeEditable reads a
        /// bool back using the same three identifying keys.
        /// </summary>
        public void MakeFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID, bool isRuntimeEditable)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MakeFilterRuntimeEditable";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterContextID", filterContextID),
                new RestParameter("isRuntimeEditable", isRuntimeEditable),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Has the same identifying parameters as MakeFilterRuntimeEditable without the flag, and
        /// reads the bool through Call&lt;bool&gt;.
        /// </summary>
        public bool GetFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetFilterRuntimeEditable";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterContextID", filterContextID),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Sends no report context at all. entityType and entityID name what is described, and a
        /// string comes back through Call&lt;string&gt;.
        /// </summary>
        public string GetEntityDescription(AbstractUserContext userContext, string entityType, string entityID)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetEntityDescription";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("entityType", entityType),
                new RestParameter("entityID", entityID),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Forwards nodesType, a ReportElementType, together with folderID, and reads a
        /// ReportDesignerFolderInfo.
        /// </summary>
        public ReportDesignerFolderInfo GetDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string folderID, ReportElementType nodesType)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDesignerTreeInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderID", folderID),
                new RestParameter("nodesType", nodesType),
            };
            return RestServiceHelper.Call<ReportDesignerFolderInfo>(url, parameters);
        }

        /// <summary>
        /// Search form of GetDesignerTreeInfo: searchCriteria takes the place of folderID, while
        /// nodesType and the result type stay the same.
        /// </summary>
        public ReportDesignerFolderInfo SearchDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string searchCriteria, ReportElementType nodesType)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SearchDesignerTreeInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("searchCriteria", searchCriteria),
                new RestParameter("nodesType", nodesType),
            };
            return RestServiceHelper.Call<ReportDesignerFolderInfo>(url, parameters);
        }

        /// <summary>
        /// Returns the MatrixDefinition for the report context. The same type is accepted by
        /// UpdateMatrixDefinition, so an edited definition can be posted back.
        /// </summary>
        public MatrixDefinition GetMatrixDefinition(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetMatrixDefinition";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<MatrixDefinition>(url, parameters);
        }

        /// <summary>
        /// Posts the whole MatrixDefinition under the key matrixDefinition and reads no reply.
        /// </summary>
        public void UpdateMatrixDefinition(AbstractUserContext userContext, string reportContextId, MatrixDefinition matrixDefinition)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateMatrixDefinition";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("matrixDefinition", matrixDefinition),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Returns the computed matrix as Output. limitRows is nullable and is posted even when
        /// null.
        /// </summary>
        public Output ComputeMatrix(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ComputeMatrix";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<Output>(url, parameters);
        }

        /// <summary>
        /// First of three edit-context calls with one shape: report context id and
        /// dimensionContextId go out, and a string comes back.
        /// </summary>
        public string GetMatrixElementEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetMatrixElementEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("dimensionContextId", dimensionContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same body as GetMatrixElementEditContext; only the GetPercentDimensionEditContext
        /// segment differs.
        /// </summary>
        public string GetPercentDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetPercentDimensionEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("dimensionContextId", dimensionContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Third call of the same shape. It also sends dimensionContextId, this time to
        /// GetTotalDimensionEditContext.
        /// </summary>
        public string GetTotalDimensionEditContext(AbstractUserContext userContext, string reportContextId, string dimensionContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetTotalDimensionEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("dimensionContextId", dimensionContextId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts an IntersectionData object and an optional row limit and reads
        /// ViewReportResultData. GetAggregationIntersectionData takes identical arguments at
        /// another endpoint.
        /// </summary>
        public ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetMatrixIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("intersection", intersection),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<ViewReportResultData>(url, parameters);
        }

        /// <summary>
        /// Same four parameters and result type as GetMatrixIntersectionData; only the path segment
        /// differs.
        /// </summary>
        public ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetAggregationIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("intersection", intersection),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<ViewReportResultData>(url, parameters);
        }

        /// <summary>
        /// Adds an element under parentId and returns the string the service sends back. This
        /// client does no check on the parent id.
        /// </summary>
        public string AddMatrixChildElement(AbstractUserContext userContext, string reportContextId, string parentId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddMatrixChildElement";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("parentId", parentId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Picks the row dimension's kind with a type string. The typed Add...Dimension calls below
        /// use a forRow flag instead of separate row and column methods.
        /// </summary>
        public string AddMatrixRowDimension(AbstractUserContext userContext, string reportContextId, string type)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddMatrixRowDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("type", type),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Identical to AddMatrixRowDimension except for its endpoint, so the row or column choice
        /// is carried by the path rather than by a flag.
        /// </summary>
        public string AddMatrixColumnDimension(AbstractUserContext userContext, string reportContextId, string type)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddMatrixColumnDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("type", type),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts forRow as a plain bool with the context id. The dimension kind comes only from the
        /// endpoint segment, and a string is returned.
        /// </summary>
        public string AddAllDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddAllDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same three parameters as AddAllDimension, with a single forRow flag rather than the
        /// separate row and column endpoints AddMatrixRowDimension uses.
        /// </summary>
        public string AddLabelDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddLabelDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts to AddFieldDimension. No field name is sent here; forRow is the only setting.
        /// </summary>
        public string AddFieldDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddFieldDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sends no date field or grouping arguments, just forRow, and returns the string reply
        /// from AddDateDimension.
        /// </summary>
        public string AddDateDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddDateDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same body as the other typed dimension adders; only the AddAgingDimension segment
        /// differs.
        /// </summary>
        public string AddAgingDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddAgingDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sends no range bounds; forRow is the only setting in the request.
        /// </summary>
        public string AddNumericRangeDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddNumericRangeDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same parameters as AddAllDimension. The AddSummarizedValueDimension segment alone
        /// selects the kind.
        /// </summary>
        public string AddSummarizedValueDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddSummarizedValueDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Last typed dimension adder. forRow and the two ids are forwarded, and the string comes
        /// back through Call&lt;string&gt;.
        /// </summary>
        public string AddCalculatedDimension(AbstractUserContext userContext, string reportContextId, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddCalculatedDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Returns a bool from Call&lt;bool&gt;; what a false reply means is decided by the
        /// service.
        /// </summary>
        public bool RemoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveMatrixElement";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("elementId", elementId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// One endpoint receives both true and false through enable. dimensionId uses a different
        /// key from the dimensionContextId of the edit-context calls.
        /// </summary>
        public void SetDimensionPercentage(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enable)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetDimensionPercentage";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("dimensionId", dimensionId),
                new RestParameter("enable", enable),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Same parameters as SetDimensionPercentage, posted to SetDimensionTotal.
        /// </summary>
        public void SetDimensionTotal(AbstractUserContext userContext, string reportContextId, string dimensionId, bool enable)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetDimensionTotal";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("dimensionId", dimensionId),
                new RestParameter("enable", enable),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Unlike SetDimensionTotal, sends no dimension id; forRow and enable are the only
        /// settings.
        /// </summary>
        public void SetMatrixTotal(AbstractUserContext userContext, string reportContextId, bool forRow, bool enable)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetMatrixTotal";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("forRow", forRow),
                new RestParameter("enable", enable),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends up as a bool as given and reads the bool reply through Call&lt;bool&gt;.
        /// </summary>
        public bool MoveMatrixElement(AbstractUserContext userContext, string reportContextId, string elementId, bool up)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MoveMatrixElement";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("elementId", elementId),
                new RestParameter("up", up),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Sends no report context. The id alone is posted with the user context, unlike the
        /// ForFilter, ForField and ForChart variants.
        /// </summary>
        public string GetEditContext(AbstractUserContext userContext, string id)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("id", id),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Uses the key filterId, not the filterContextID key used by RemoveFilterFromReport and
        /// MakeFilterRuntimeEditable.
        /// </summary>
        public string GetEditContextForFilter(AbstractUserContext userContext, string reportContextId, string filterId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetEditContextForFilter";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("filterId", filterId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Scopes fieldId to the report context and returns a string, with the same shape as
        /// GetEditContextForFilter.
        /// </summary>
        public string GetEditContextForField(AbstractUserContext userContext, string reportContextId, string fieldId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetEditContextForField";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fieldId", fieldId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sends chartId under that key, whereas RemoveChart uses chartContextId.
        /// </summary>
        public string GetEditContextForChart(AbstractUserContext userContext, string reportContextId, string chartId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetEditContextForChart";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("chartId", chartId),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Returns a TableTemplate without sending any template flag. GetTableTemplate returns the
        /// same type but also sends isSummaryTemplate.
        /// </summary>
        public TableTemplate GetCellTemplate(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<TableTemplate>(url, parameters);
        }

        /// <summary>
        /// row and column are ints forwarded without range checks, so negative or out-of-grid
        /// positions reach the service. The text, field, image and spacer adders all share this
        /// body.
        /// </summary>
        public string AddTextCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddTextCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same position body as AddTextCellTemplate. Only the segment differs, and a string reply
        /// is returned.
        /// </summary>
        public string AddFieldCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddFieldCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Sends no image data; only the position and the two ids go to AddImageCellTemplate.
        /// </summary>
        public string AddImageCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddImageCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Last of the four plain cell adders. None of them sends isSummaryTemplate, which only the
        /// intersection calls carry.
        /// </summary>
        public string AddSpacerCellTemplate(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddSpacerCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Adds addTemplateType and isSummaryTemplate after the row and column that the plain cell
        /// adders send.
        /// </summary>
        public string AddIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, AddTemplateType addTemplateType, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/AddIntersectionTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("addTemplateType", addTemplateType),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Addresses a slot by one index plus isRow rather than by coordinates, and returns a
        /// string.
        /// </summary>
        public string EditTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditTableTemplateSlot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("index", index),
                new RestParameter("isRow", isRow),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Addresses a cell by row and column with no index, and returns the string the service
        /// sends back.
        /// </summary>
        public string EditTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditTableTemplateCell";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Adds an index to the cell coordinates. All three ints are posted without a check.
        /// </summary>
        public string EditTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditTableTemplateCellData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("index", index),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// EditTableTemplateSlot plus isSummaryTemplate, which is sent last in the parameter list.
        /// </summary>
        public string EditIntersectionTableTemplateSlot(AbstractUserContext userContext, string reportContextId, int index, bool isRow, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditIntersectionTableTemplateSlot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("index", index),
                new RestParameter("isRow", isRow),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Intersection form of EditTableTemplateCell; the extra isSummaryTemplate flag is the only
        /// difference in the body.
        /// </summary>
        public string EditIntersectionTableTemplateCell(AbstractUserContext userContext, string reportContextId, int row, int column, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditIntersectionTableTemplateCell";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Intersection form of EditTableTemplateCellData, sending row, column, index and
        /// isSummaryTemplate in that order.
        /// </summary>
        public string EditIntersectionTableTemplateCellData(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/EditIntersectionTableTemplateCellData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("index", index),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Posts atIndex and forRow as given. No bounds check happens before the request, and no
        /// reply is read.
        /// </summary>
        public void InsertSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/InsertSlot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("atIndex", atIndex),
                new RestParameter("forRow", forRow),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// InsertSlot's parameters plus isSummaryTemplate, posted to its own endpoint.
        /// </summary>
        public void InsertIntersectionSlot(AbstractUserContext userContext, string reportContextId, int atIndex, bool forRow, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/InsertIntersectionSlot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("atIndex", atIndex),
                new RestParameter("forRow", forRow),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the source position before the target position. Equal from and to values still
        /// produce a request.
        /// </summary>
        public void MoveCellTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MoveCellTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fromRow", fromRow),
                new RestParameter("fromColumn", fromColumn),
                new RestParameter("toRow", toRow),
                new RestParameter("toColumn", toColumn),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// MoveCellTemplate's four coordinates plus isSummaryTemplate.
        /// </summary>
        public void MoveIntersectionTemplate(AbstractUserContext userContext, string reportContextId, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MoveIntersectionTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fromRow", fromRow),
                new RestParameter("fromColumn", fromColumn),
                new RestParameter("toRow", toRow),
                new RestParameter("toColumn", toColumn),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Keeps one cell fixed at row and column and sends fromIndex and toIndex.
        /// MoveCelDataTemplate, by contrast, sends two cells and no target index.
        /// </summary>
        public void ChangeCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ChangeCellDataTemplateIndex";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("fromIndex", fromIndex),
                new RestParameter("toIndex", toIndex),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// ChangeCellDataTemplateIndex plus isSummaryTemplate, posted last.
        /// </summary>
        public void ChangeIntersectionCellDataTemplateIndex(AbstractUserContext userContext, string reportContextId, int row, int column, int fromIndex, int toIndex, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ChangeIntersectionCellDataTemplateIndex";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("fromIndex", fromIndex),
                new RestParameter("toIndex", toIndex),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends fromIndex first, then the source and target coordinates, with no target index. The
        /// segment keeps the method's spelling, MoveCelDataTemplate.
        /// </summary>
        public void MoveCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MoveCelDataTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fromIndex", fromIndex),
                new RestParameter("fromRow", fromRow),
                new RestParameter("fromColumn", fromColumn),
                new RestParameter("toRow", toRow),
                new RestParameter("toColumn", toColumn),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Intersection form of MoveCelDataTemplate with isSummaryTemplate last. Its segment is
        /// spelled MoveIntersectionCelDataTemplate, like the method.
        /// </summary>
        public void MoveIntersectionCelDataTemplate(AbstractUserContext userContext, string reportContextId, int fromIndex, int fromRow, int fromColumn, int toRow, int toColumn, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/MoveIntersectionCelDataTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("fromIndex", fromIndex),
                new RestParameter("fromRow", fromRow),
                new RestParameter("fromColumn", fromColumn),
                new RestParameter("toRow", toRow),
                new RestParameter("toColumn", toColumn),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Deletes by row, column and index and reads no reply. An index past the end is forwarded
        /// without a check.
        /// </summary>
        public void DeleteCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/DeleteCellDataTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("index", index),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// DeleteCellDataTemplate plus isSummaryTemplate, posted to its own endpoint.
        /// </summary>
        public void DeleteIntersectionCellDataTemplate(AbstractUserContext userContext, string reportContextId, int row, int column, int index, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/DeleteIntersectionCellDataTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("row", row),
                new RestParameter("column", column),
                new RestParameter("index", index),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Unlike the cell-by-cell calls, posts the entire TableTemplate at once under the key
        /// template.
        /// </summary>
        public void SetReportCellSummaryTemplate(AbstractUserContext userContext, string reportContextId, TableTemplate template)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SetReportCellSummaryTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("template", template),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Returns the computed cells as ReportCells. limitRows is nullable and is posted even when
        /// null.
        /// </summary>
        public ReportCells ComputeCellTemplateOutput(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ComputeCellTemplateOutput";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<ReportCells>(url, parameters);
        }

        /// <summary>
        /// Returns a TableTemplate and sends isSummaryTemplate in the request. GetCellTemplate
        /// returns the same type without that flag.
        /// </summary>
        public TableTemplate GetTableTemplate(AbstractUserContext userContext, string reportContextId, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetTableTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<TableTemplate>(url, parameters);
        }

        /// <summary>
        /// A void call with the two identifying parameters. Nothing on this client is cleared,
        /// because the client holds no per-report state.
        /// </summary>
        public void ReleaseDesignReportContext(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ReleaseDesignReportContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Posts a ReportPropertyData object under reportPropertyData and returns the string reply.
        /// Unlike the other save calls, it has a result.
        /// </summary>
        public string SaveReportProperties(AbstractUserContext userContext, string reportContextId, ReportPropertyData reportPropertyData)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/SaveReportProperties";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("reportPropertyData", reportPropertyData),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Names the column to replace by columnToReplaceId and its replacement by
        /// calcColumnTypeName, the key AddCalculatedColumnByTypeToReport also uses.
        /// </summary>
        public void ReplaceDateColumn(AbstractUserContext userContext, string reportContextId, string columnToReplaceId, string calcColumnTypeName)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/ReplaceDateColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnToReplaceId", columnToReplaceId),
                new RestParameter("calcColumnTypeName", calcColumnTypeName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Forwards the path string as given, with no normalising, and reads DataDescription[].
        /// </summary>
        public DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string reportContextId, string path)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDataDescriptions";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("path", path),
            };
            return RestServiceHelper.Call<DataDescription[]>(url, parameters);
        }

        /// <summary>
        /// Keys the request by reportId rather than a report context id, and returns a string
        /// array.
        /// </summary>
        public string[] GetReportExampleQueryParameters(AbstractUserContext userContext, string reportId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportExampleQueryParameters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
            };
            return RestServiceHelper.Call<string[]>(url, parameters);
        }

        /// <summary>
        /// Sends only the report context id and returns plain strings rather than DataDescription
        /// objects.
        /// </summary>
        public string[] GetCalculatedDataDescriptions(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetCalculatedDataDescriptions";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string[]>(url, parameters);
        }

        /// <summary>
        /// Same shape as GetCalculatedDataDescriptions, posted to GetReportImagesDataDescriptions.
        /// </summary>
        public string[] GetReportImagesDataDescriptions(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportImagesDataDescriptions";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<string[]>(url, parameters);
        }

        /// <summary>
        /// Sends additions as ReportFieldInfo[] and removals as context id strings in a single
        /// request, and reads no reply.
        /// </summary>
        public void UpdateColumnsOnReport(AbstractUserContext userContext, string reportContextId, ReportFieldInfo[] columnsToAdd, string[] columnsToRemove)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateColumnsOnReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("columnsToAdd", columnsToAdd),
                new RestParameter("columnsToRemove", columnsToRemove),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// limitRows is a plain int here, not nullable, so a value is always sent. The keys sorting
        /// and grouping differ from the sort and groups keys in BuildReportViewContext.
        /// </summary>
        public GridViewResultData GetDesignerGridViewResultData(AbstractUserContext userContext, string reportContextId, string folderId, int limitRows, DataPair[] sorting, string[] grouping, string[] columnOrder)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetDesignerGridViewResultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("limitRows", limitRows),
                new RestParameter("sorting", sorting),
                new RestParameter("grouping", grouping),
                new RestParameter("columnOrder", columnOrder),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// Same as GetDesignerGridViewResultData plus usePercentageWidthUnit and columnWidth as
        /// DataPair entries, posted to a separate endpoint.
        /// </summary>
        public GridViewResultData UpdateDesignerGridViewResultData(AbstractUserContext userContext, string reportContextId, string folderId, int limitRows, DataPair[] sorting, string[] grouping, string[] columnOrder, bool usePercentageWidthUnit, DataPair[] columnWidth)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/UpdateDesignerGridViewResultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("limitRows", limitRows),
                new RestParameter("sorting", sorting),
                new RestParameter("grouping", grouping),
                new RestParameter("columnOrder", columnOrder),
                new RestParameter("usePercentageWidthUnit", usePercentageWidthUnit),
                new RestParameter("columnWidth", columnWidth),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// Sends an optional row limit and reads DesignTileData, whereas the tiles view call below
        /// reads a plain Tile array.
        /// </summary>
        public DesignTileData GetReportDesignerColumnsViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportDesignerColumnsViewData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<DesignTileData>(url, parameters);
        }

        /// <summary>
        /// Has the same four parameters as GetReportDesignerColumnsViewData but returns Tile[].
        /// </summary>
        public Tile[] GetReportDesignerTilesViewData(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/GetReportDesignerTilesViewData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("limitRows", limitRows),
            };
            return RestServiceHelper.Call<Tile[]>(url, parameters);
        }

        /// <summary>
        /// Returns a bool through Call&lt;bool&gt;; the check goes to the service on each call.
        /// </summary>
        public bool IsReportDefinitionCacheOwner(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/IsReportDefinitionCacheOwner";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Also returns a bool through Call&lt;bool&gt;, posted to RemoveReportDefinitionCacheOwner
        /// with the same two parameters.
        /// </summary>
        public bool RemoveReportDefinitionCacheOwner(AbstractUserContext userContext, string reportContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportService/JS/RemoveReportDefinitionCacheOwner";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportContextId", reportContextId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

    }
}

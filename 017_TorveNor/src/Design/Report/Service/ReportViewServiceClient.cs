/*
 * Forwards each IReportViewService operation over REST in three steps: build the URL from the
 * inherited ServiceBaseUrl and a fixed path literal, pack the arguments into a name-keyed
 * RestParameter array, and pass both to RestServiceHelper. Methods with a result use Call<T>,
 * which yields the reply as the interface's return type; void methods use the non-generic Call and
 * read nothing back. The class holds no state of its own, since URL and array are locals built per
 * call. Ids such as reportViewContextId are only passed through, never created, checked or freed
 * here, so any build-use-release order is kept by callers.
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
using TorveNor.Utilities.RESTServices;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// REST proxy of IReportViewService for calling the service on another server of the cluster (e.g. the
    /// server that holds a context). Each call posts its named parameters to
    /// ServiceBaseUrl + "/API/ReportViewService/JS/" + the method name.
    /// </summary>
    public class ReportViewServiceClient : BaseAuthenticatedRestServiceClient, IReportViewService
    {
        /// <summary>
        /// The argument goes straight to the base constructor and nothing else is stored here;
        /// ServiceBaseUrl, which every method below reads, comes from the base class, so this class
        /// adds no per-instance state that calls could share or corrupt.
        /// </summary>
        public ReportViewServiceClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Sends only the user context and returns whatever Call&lt;ReportInfo[]&gt; produces, null
        /// included; no empty-array substitution or filtering happens in this method, so callers
        /// must handle a null or empty result themselves.
        /// </summary>
        public ReportInfo[] GetMyFavouriteReports(AbstractUserContext userContext)
        {
            // ServiceBaseUrl is read afresh on every call, and the literal starts with '/'; with a
            // base value B the URL is B + "/API/ReportViewService/JS/GetMyFavouriteReports", so a
            // base that already ends in '/' would produce '//' in the path.
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetMyFavouriteReports";
            // Each RestParameter pairs a key string with a value; the string, not the C# parameter
            // name, is what RestServiceHelper receives, so renaming a parameter changes nothing on
            // the request while editing the string changes the key sent.
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
            };
            // No try/catch surrounds the call, so any exception thrown by RestServiceHelper.Call
            // propagates to the caller unchanged; the same holds for every method in this class.
            return RestServiceHelper.Call<ReportInfo[]>(url, parameters);
        }

        /// <summary>
        /// The key here is spelled reportRegistrationId, while AddReportToFavorites and
        /// RemoveReportFromFavorites send reportRegistrationID; each key string follows its own C#
        /// parameter name exactly, so the strings are not interchangeable between these methods.
        /// </summary>
        public bool IsReportFavorite(AbstractUserContext userContext, String reportRegistrationId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/IsReportFavorite";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportRegistrationId", reportRegistrationId),
            };
            // Call<bool> supplies the returned value directly; there is no fallback value, so a
            // failed call surfaces only as an exception, never as false.
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Returns nothing: the method completes when RestServiceHelper.Call returns, and a failure
        /// can reach the caller only as an exception from that call, since no result is inspected.
        /// </summary>
        public void AddReportToFavorites(AbstractUserContext userContext, String reportRegistrationID)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/AddReportToFavorites";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportRegistrationID", reportRegistrationID),
            };
            // The non-generic Call is used because the interface method is void; any reply body is
            // not read.
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Uses the same two keys as AddReportToFavorites, including the upper-case
        /// reportRegistrationID; only the path literal differs, so the pair stays aligned only if
        /// both are edited together.
        /// </summary>
        public void RemoveReportFromFavorites(AbstractUserContext userContext, String reportRegistrationID)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RemoveReportFromFavorites";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportRegistrationID", reportRegistrationID),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends elementRegistrationId rather than a reportViewContextId, so it needs no context id
        /// from an earlier Build call; a null id is forwarded as given.
        /// </summary>
        public ReportViewInfo GetReportViewInfo(AbstractUserContext userContext, String elementRegistrationId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
            };
            return RestServiceHelper.Call<ReportViewInfo>(url, parameters);
        }

        /// <summary>
        /// Sends eight keys in signature order; oldContextId and snapshotName are included even
        /// when null, and pageIndex goes out without a range check, so for example -1 is sent as
        /// -1. The enum travels under the key "type".
        /// </summary>
        public ReportViewContext BuildReportViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType type)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("oldContextId", oldContextId),
                new RestParameter("snapshotName", snapshotName),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("type", type),
            };
            // Returns the ReportViewContext from the reply; many later methods take a
            // reportViewContextId string, but this client neither extracts nor remembers one from
            // this result, leaving that to the caller.
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Sends the same eight keys as BuildReportViewInfo plus formSessionId as a ninth; the
        /// shared keys must be kept in step when either method is edited, since nothing here ties
        /// them together.
        /// </summary>
        public ReportViewContext BuildFormSessionBasedReportViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType type, String formSessionId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildFormSessionBasedReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("oldContextId", oldContextId),
                new RestParameter("snapshotName", snapshotName),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("type", type),
                new RestParameter("formSessionId", formSessionId),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Takes the same arguments as BuildReportViewInfo, but the enum goes under the key
        /// textOutputType instead of "type", and the reply is returned through Call&lt;String&gt;
        /// with no parsing in this method.
        /// </summary>
        public String BuildJsonReportViewInfo(AbstractUserContext userContext, string elementRegistrationId, string folderId, string oldContextId, string snapshotName, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildJsonReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("oldContextId", oldContextId),
                new RestParameter("snapshotName", snapshotName),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends six keys; unlike the other Build methods there is no pageIndex or output type in
        /// the request, so only the configuration and ids shape it.
        /// </summary>
        public ReportViewContext BuildMatrixViewInfo(AbstractUserContext userContext, String elementRegistrationId, String folderId, String oldContextId, String snapshotName, ReportViewConfiguration configuration)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildMatrixViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("oldContextId", oldContextId),
                new RestParameter("snapshotName", snapshotName),
                new RestParameter("configuration", configuration),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Sends the user context and the context id; the String reply is passed back without
        /// inspection, so an empty or null string reaches the caller as is.
        /// </summary>
        public String BuildRuntimeEditContext(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildRuntimeEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Adds columnId to the keys of BuildRuntimeEditContext; the column id is not checked
        /// against the context in this client, so an unknown id is simply forwarded.
        /// </summary>
        public String BuildReportColumnRuntimeEditContext(AbstractUserContext userContext, string reportViewContextId, string columnId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildReportColumnRuntimeEditContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnId", columnId),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends userContext, reportViewContextId, configuration, pageIndex and textOutputType;
        /// RefreshReportData and UpdateJsonReportViewInfo send exactly the same key set, differing
        /// only in path and, for the latter, in return type.
        /// </summary>
        public ReportViewContext UpdateReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Drops pageIndex and textOutputType from the UpdateReportViewInfo key set and reads the
        /// reply as Tile[]; the configuration object is handed over whole.
        /// </summary>
        public Tile[] UpdateReportViewInfoAndGetTiles(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateReportViewInfoAndGetTiles";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
            };
            return RestServiceHelper.Call<Tile[]>(url, parameters);
        }

        /// <summary>
        /// Method, interface member and path literal all use the spelling UpdateTextViewReultData;
        /// editing the literal alone would change the URL requested. Four keys are sent, without
        /// any output type.
        /// </summary>
        public TextViewResultData UpdateTextViewReultData(AbstractUserContext userContext, String reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateTextViewReultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
            };
            return RestServiceHelper.Call<TextViewResultData>(url, parameters);
        }

        /// <summary>
        /// Same five keys as UpdateReportViewInfo; only the path literal differs and the reply
        /// comes back as a String rather than a ReportViewContext.
        /// </summary>
        public String UpdateJsonReportViewInfo(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateJsonReportViewInfo";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Same five keys and the same ReportViewContext result type as UpdateReportViewInfo; the
        /// two calls differ only in the path literal, so the operation chosen depends solely on
        /// which method the caller invokes.
        /// </summary>
        public ReportViewContext RefreshReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RefreshReportData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of RefreshReportData with an identical key set; the two
        /// must change together if either gains or loses a key.
        /// </summary>
        public String RefreshJsonReportData(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RefreshJsonReportData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends four keys and no configuration, so pageIndex and textOutputType alone describe
        /// what is wanted; the result type is ReportViewResult, not ReportViewContext as in the
        /// Update and Refresh methods.
        /// </summary>
        public ReportViewResult LoadReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadReportData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// Key set identical to LoadReportData; only the path and the String result differ.
        /// </summary>
        public String LoadJsonReportData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadJsonReportData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends six keys; the IntersectionData object and the useMatrix flag are handed to
        /// RestServiceHelper as they are, with no null check on intersection, so a null is
        /// forwarded as a null value.
        /// </summary>
        public ReportViewContext LoadReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadReportIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
                new RestParameter("intersection", intersection),
                new RestParameter("useMatrix", useMatrix),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of LoadReportIntersectionData with the same six keys in the
        /// same order.
        /// </summary>
        public String LoadJsonReportIntersectionData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, IntersectionData intersection, bool useMatrix)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadJsonReportIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
                new RestParameter("intersection", intersection),
                new RestParameter("useMatrix", useMatrix),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// The tile is addressed by both tileId and tileName; both keys are always included, even
        /// when one of them is null, so the request always carries six entries.
        /// </summary>
        public ReportViewContext LoadReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadReportTileData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
                new RestParameter("tileId", tileId),
                new RestParameter("tileName", tileName),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of LoadReportTileData with the same six keys.
        /// </summary>
        public String LoadJsonReportTileData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, string tileId, string tileName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadJsonReportTileData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
                new RestParameter("tileId", tileId),
                new RestParameter("tileName", tileName),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Keys on elementRegistrationId and folderId rather than a context id, so no earlier Build
        /// call is required on this client's side before using it.
        /// </summary>
        public ReportViewResult LoadReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadReportRawData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// Adds a queryString key to the LoadReportRawData set; the string is passed whole, with no
        /// splitting or escaping in this method.
        /// </summary>
        public ReportViewResult LoadReportRawDataWithQueryString(AbstractUserContext userContext, string elementRegistrationId, string folderId, string queryString)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadReportRawDataWithQueryString";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("queryString", queryString),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of LoadReportRawData, sending the same three keys.
        /// </summary>
        public String LoadJsonReportRawData(AbstractUserContext userContext, string elementRegistrationId, string folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadJsonReportRawData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// isRow travels as its own key, so the URL is the same for rows and columns and only the
        /// bool value distinguishes them; both dimensionId and dimensionName are always sent.
        /// </summary>
        public void HideMatrixDimensionByName(AbstractUserContext userContext, String reportViewContextId, String dimensionId, String dimensionName, bool isRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/HideMatrixDimensionByName";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("dimensionId", dimensionId),
                new RestParameter("dimensionName", dimensionName),
                new RestParameter("isRow", isRow),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Mirrors HideMatrixDimensionByName key for key; only the path literal differs, so a
        /// caller toggling a dimension must pass identical ids and isRow to both.
        /// </summary>
        public void ShowMatrixDimensionByName(AbstractUserContext userContext, String reportViewContextId, String dimensionId, String dimensionName, bool isRow)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ShowMatrixDimensionByName";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("dimensionId", dimensionId),
                new RestParameter("dimensionName", dimensionName),
                new RestParameter("isRow", isRow),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// The flag goes out under isSummaryTemplate; UpdateTableTemplate takes the same flag under
        /// the same key, so a read-modify-write round trip passes it once in each call.
        /// </summary>
        public TableTemplate LoadTableTemplate(AbstractUserContext userContext, String reportViewContextId, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/LoadTableTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            return RestServiceHelper.Call<TableTemplate>(url, parameters);
        }

        /// <summary>
        /// Sends the whole TableTemplate together with the flag and reads nothing back; any
        /// confirmation must come from another call.
        /// </summary>
        public void UpdateTableTemplate(AbstractUserContext userContext, String reportViewContextId, TableTemplate template, bool isSummaryTemplate)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateTableTemplate";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("template", template),
                new RestParameter("isSummaryTemplate", isSummaryTemplate),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends only the user context and the context id; the reply is typed as Output.
        /// </summary>
        public Output ComputeReportViewInfoMatrix(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ComputeReportViewInfoMatrix";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<Output>(url, parameters);
        }

        /// <summary>
        /// Adds filterText to the ComputeReportViewInfoMatrix keys; an empty or null filter is sent
        /// as given, with no fallback to the unfiltered method here.
        /// </summary>
        public Output ComputeFilteredReportViewInfoMatrix(AbstractUserContext userContext, string reportViewContextId, String filterText)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ComputeFilteredReportViewInfoMatrix";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("filterText", filterText),
            };
            return RestServiceHelper.Call<Output>(url, parameters);
        }

        /// <summary>
        /// Sends the context id and the IntersectionData object; the result type is
        /// ReportViewResult, matching the other non-JSON context-based data calls.
        /// </summary>
        public ReportViewResult GetReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportViewMatrixIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of GetReportViewMatrixIntersectionData with the same three
        /// keys.
        /// </summary>
        public string GetJsonReportViewMatrixIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetJsonReportViewMatrixIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// Same keys as GetReportViewMatrixIntersectionData; only the path literal differs,
        /// selecting the aggregation endpoint instead of the matrix one.
        /// </summary>
        public ReportViewResult GetReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportViewAggregationIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of GetReportViewAggregationIntersectionData with the same
        /// three keys.
        /// </summary>
        public string GetJsonReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetJsonReportViewAggregationIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<string>(url, parameters);
        }

        /// <summary>
        /// limitItems is an int?; boxing a null int? yields a null reference, so the key is still
        /// sent with a null value rather than omitted. startDate and endDate go out unchecked, so a
        /// reversed range is forwarded as is.
        /// </summary>
        public CalendarItem[] GetCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetCalendar";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("startDate", startDate),
                new RestParameter("endDate", endDate),
                new RestParameter("limitItems", limitItems),
            };
            return RestServiceHelper.Call<CalendarItem[]>(url, parameters);
        }

        /// <summary>
        /// Sends the date range with textOutputType and no item limit; the reply is a
        /// ReportViewContext rather than the CalendarItem[] of GetCalendar.
        /// </summary>
        public ReportViewContext DrillCalendar(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DrillCalendar";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("startDate", startDate),
                new RestParameter("endDate", endDate),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Sends pageIndex, textOutputType and the cellId string; the cell id is forwarded without
        /// any check against the context.
        /// </summary>
        public ReportViewContext DrillMatrix(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType, String cellId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DrillMatrix";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
                new RestParameter("cellId", cellId),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Same key set and result type as GetCalendar, including the nullable limitItems; only the
        /// path literal differs.
        /// </summary>
        public CalendarItem[] GetCalendarForCalendarSummary(AbstractUserContext userContext, string reportViewContextId, DateTime startDate, DateTime endDate, int? limitItems)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetCalendarForCalendarSummary";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("startDate", startDate),
                new RestParameter("endDate", endDate),
                new RestParameter("limitItems", limitItems),
            };
            return RestServiceHelper.Call<CalendarItem[]>(url, parameters);
        }

        /// <summary>
        /// Sends the user context and context id; the reply is read as Tile[] and returned
        /// unchanged.
        /// </summary>
        public Tile[] GetTiles(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetTiles";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<Tile[]>(url, parameters);
        }

        /// <summary>
        /// Addresses the tile by both tileId and tileName, as LoadReportTileData does, but without
        /// page or output type, and returns a ReportViewResult.
        /// </summary>
        public ReportViewResult GetTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetTileData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("tileId", tileId),
                new RestParameter("tileName", tileName),
            };
            return RestServiceHelper.Call<ReportViewResult>(url, parameters);
        }

        /// <summary>
        /// String-returning counterpart of GetTileData with the same four keys.
        /// </summary>
        public String GetJsonTileData(AbstractUserContext userContext, string reportViewContextId, string tileId, string tileName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetJsonTileData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("tileId", tileId),
                new RestParameter("tileName", tileName),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Keys on reportViewContextId, whereas IsExistSnapshotName keys on reportId; both send
        /// snapshotName and return a bool from Call&lt;bool&gt;.
        /// </summary>
        public bool ReportViewSnapshotExists(AbstractUserContext userContext, string reportViewContextId, string snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ReportViewSnapshotExists";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("snapshotName", snapshotName),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Sends the context id and snapshot name with no prior existence check; calling
        /// ReportViewSnapshotExists first is left to the caller.
        /// </summary>
        public void SaveReportViewSnapshot(AbstractUserContext userContext, string reportViewContextId, string snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/SaveReportViewSnapshot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("snapshotName", snapshotName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// This client keeps no record of released ids, so nothing here stops a caller from passing
        /// the same reportViewContextId to later methods after this returns.
        /// </summary>
        public void ReleaseReportContext(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ReleaseReportContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the same two keys as ReleaseReportContext; only the path differs, and nothing is
        /// read back.
        /// </summary>
        public void ReleaseDrillDownDataTable(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ReleaseDrillDownDataTable";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the whole ReportRow object under key row, with the handler name under
        /// selectedRowFlowHandler; RunRowFlowHandler uses the same handler key but identifies the
        /// row by an int.
        /// </summary>
        public void RunSelectedRowFlowHandler(AbstractUserContext userContext, String reportViewContextId, String selectedRowFlowHandler, ReportRow row)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RunSelectedRowFlowHandler";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("selectedRowFlowHandler", selectedRowFlowHandler),
                new RestParameter("row", row),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Identifies the row only by the integer rowId, sent under key rowId; no range check is
        /// made, so 0 or a negative id goes out unchanged.
        /// </summary>
        public void RunRowFlowHandler(AbstractUserContext userContext, String reportViewContextId, String selectedRowFlowHandler, int rowId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RunRowFlowHandler";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("selectedRowFlowHandler", selectedRowFlowHandler),
                new RestParameter("rowId", rowId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends one rowId with a flowId and the forUI flag; the reply is read as a
        /// FlowExecutionStateInstruction and returned as is.
        /// </summary>
        public FlowExecutionStateInstruction RunReportFlowLink(AbstractUserContext userContext, String reportViewContextId, String flowId, int rowId, bool forUI)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RunReportFlowLink";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("flowId", flowId),
                new RestParameter("rowId", rowId),
                new RestParameter("forUI", forUI),
            };
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, parameters);
        }

        /// <summary>
        /// Group form of RunReportFlowLink: the int[] rowIds is sent whole under key rowIds, so an
        /// empty array is forwarded as empty and null as null, with no check here.
        /// </summary>
        public FlowExecutionStateInstruction RunReportFlowGroupAction(AbstractUserContext userContext, String reportViewContextId, String flowId, int[] rowIds, bool forUI)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RunReportFlowGroupAction";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("flowId", flowId),
                new RestParameter("rowIds", rowIds),
                new RestParameter("forUI", forUI),
            };
            return RestServiceHelper.Call<FlowExecutionStateInstruction>(url, parameters);
        }

        /// <summary>
        /// The key string is elementRegistrationtId, matching this method's parameter name, while
        /// GetViewReportContextWithValues sends elementRegistrationId; the two key strings are not
        /// interchangeable.
        /// </summary>
        public ViewReportContext GetViewReportContext(AbstractUserContext userContext, string elementRegistrationtId, string folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetViewReportContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationtId", elementRegistrationtId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<ViewReportContext>(url, parameters);
        }

        /// <summary>
        /// Adds the DataPair[] filterValues to the report id and folder id; the array is sent as
        /// given, with no merging or de-duplication in this method.
        /// </summary>
        public ViewReportContext GetViewReportContextWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, DataPair[] filterValues)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetViewReportContextWithValues";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("filterValues", filterValues),
            };
            return RestServiceHelper.Call<ViewReportContext>(url, parameters);
        }

        /// <summary>
        /// Sends eight keys; rowsperPage is the exact key string, and usePaging is a bool? whose
        /// null boxes to a null value, so the key is still present when no choice is made.
        /// </summary>
        public PagedResultData GetPaginatedReportData(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex, int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetPaginatedReportData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("rowsperPage", rowsperPage),
                new RestParameter("usePaging", usePaging),
                new RestParameter("filters", filters),
                new RestParameter("columns", columns),
            };
            return RestServiceHelper.Call<PagedResultData>(url, parameters);
        }

        /// <summary>
        /// Same eight keys as GetPaginatedReportData plus filterValues as the ninth; the shared
        /// keys must stay in step across the two methods.
        /// </summary>
        public PagedResultData GetPaginatedReportDataWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex, int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns, DataPair[] filterValues)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetPaginatedReportDataWithValues";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationId", elementRegistrationId),
                new RestParameter("folderId", folderId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("rowsperPage", rowsperPage),
                new RestParameter("usePaging", usePaging),
                new RestParameter("filters", filters),
                new RestParameter("columns", columns),
                new RestParameter("filterValues", filterValues),
            };
            return RestServiceHelper.Call<PagedResultData>(url, parameters);
        }

        /// <summary>
        /// Unlike GetViewReportContext, this keys on reportViewContextId rather than an element
        /// registration id, while still sending folderId alongside it.
        /// </summary>
        public ViewReportContext GetViewReportContextWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetViewReportContextWithRTEFilters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<ViewReportContext>(url, parameters);
        }

        /// <summary>
        /// Keys on reportId and folderId with the enum under the key "type"; the reply is read as
        /// ReportTextOutput[].
        /// </summary>
        public ReportTextOutput[] GetReportTextOutput(AbstractUserContext userContext, string reportId, string folderId, ReportTextOutputType type)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportTextOutput";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("folderId", folderId),
                new RestParameter("type", type),
            };
            return RestServiceHelper.Call<ReportTextOutput[]>(url, parameters);
        }

        /// <summary>
        /// Same shape as GetReportTextOutput but keyed by reportViewContextId instead of reportId,
        /// with the enum again under key "type".
        /// </summary>
        public ReportTextOutput[] GetTextOutputWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, ReportTextOutputType type)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetTextOutputWithRTEFilters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("type", type),
            };
            return RestServiceHelper.Call<ReportTextOutput[]>(url, parameters);
        }

        /// <summary>
        /// Sends both reportId and reportViewContextId, plus currentFolderId, host and an
        /// OutputReportType under key "type"; the String reply is returned without inspection.
        /// </summary>
        public String GetOutputReportUrl(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId, string host, OutputReportType type)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetOutputReportUrl";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("currentFolderId", currentFolderId),
                new RestParameter("host", host),
                new RestParameter("type", type),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Same ids as GetOutputReportUrl without host or type; the reply is read as
        /// OutputReportResultData.
        /// </summary>
        public OutputReportResultData GetOutputPreviewReport(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetOutputPreviewReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("currentFolderId", currentFolderId),
            };
            return RestServiceHelper.Call<OutputReportResultData>(url, parameters);
        }

        /// <summary>
        /// Sends only the key string and no user context, so the request carries nothing but that
        /// single entry.
        /// </summary>
        public OutputReportResultData GetOutputPreviewReportByKey(String key)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetOutputPreviewReportByKey";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("key", key),
            };
            return RestServiceHelper.Call<OutputReportResultData>(url, parameters);
        }

        /// <summary>
        /// The key string is elementRegistrationtID, following this method's parameter name
        /// exactly; the snapshot name is not checked for existence beforehand here.
        /// </summary>
        public void SaveSnapshot(AbstractUserContext userContext, string elementRegistrationtID, string folderId, String snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/SaveSnapshot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("elementRegistrationtID", elementRegistrationtID),
                new RestParameter("folderId", folderId),
                new RestParameter("snapshotName", snapshotName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Keys on reportViewContextId instead of an element registration id, with folderId and
        /// snapshotName; nothing is read back.
        /// </summary>
        public void SaveSnapshotWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, String snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/SaveSnapshotWithRTEFilters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("folderId", folderId),
                new RestParameter("snapshotName", snapshotName),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// fromDate and toDate are DateTime?; a null boxes to a null value, so both keys are always
        /// sent and an open bound is expressed as null.
        /// </summary>
        public String[] GetReportSnapshotNames(AbstractUserContext userContext, String reportId, DateTime? fromDate, DateTime? toDate)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportSnapshotNames";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("fromDate", fromDate),
                new RestParameter("toDate", toDate),
            };
            return RestServiceHelper.Call<String[]>(url, parameters);
        }

        /// <summary>
        /// Sends reportId and snapshotName; the reply is read as ReportSnapshotContext and returned
        /// unchanged.
        /// </summary>
        public ReportSnapshotContext GetSnapshotContext(AbstractUserContext userContext, string reportId, String snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetSnapshotContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("snapshotName", snapshotName),
            };
            return RestServiceHelper.Call<ReportSnapshotContext>(url, parameters);
        }

        /// <summary>
        /// Keys on reportId, unlike ReportViewSnapshotExists which keys on a context id; the bool
        /// from Call&lt;bool&gt; is returned directly.
        /// </summary>
        public bool IsExistSnapshotName(AbstractUserContext userContext, String reportId, String snapshotName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/IsExistSnapshotName";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("snapshotName", snapshotName),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Sends reportId and the useMatrix flag; the reply is read as SubCalcFieldDefinition[].
        /// </summary>
        public SubCalcFieldDefinition[] GetChartSubtotals(AbstractUserContext userContext, String reportId, bool useMatrix)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetChartSubtotals";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("useMatrix", useMatrix),
            };
            return RestServiceHelper.Call<SubCalcFieldDefinition[]>(url, parameters);
        }

        /// <summary>
        /// Sends ten keys; from and to are nullable and always present, and the
        /// BaseElementRegistrationFilter object goes under key filters as given, null included.
        /// </summary>
        public ReportForTree[] GetReportsForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to, BaseElementRegistrationFilter filters)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportsForTree";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("defaultReportId", defaultReportId),
                new RestParameter("defaultFolderId", defaultFolderId),
                new RestParameter("currentFolderId", currentFolderId),
                new RestParameter("includeFolderDefaultReports", includeFolderDefaultReports),
                new RestParameter("includeFavorites", includeFavorites),
                new RestParameter("includeSnapshots", includeSnapshots),
                new RestParameter("from", from),
                new RestParameter("to", to),
                new RestParameter("filters", filters),
            };
            return RestServiceHelper.Call<ReportForTree[]>(url, parameters);
        }

        /// <summary>
        /// Same nine leading keys as GetReportsForTree but with no filters entry, so this request
        /// never carries a filter object.
        /// </summary>
        public ReportForTree[] GetReportsWithMatrixForTree(AbstractUserContext userContext, String defaultReportId, string defaultFolderId, string currentFolderId, bool includeFolderDefaultReports, bool includeFavorites, bool includeSnapshots, DateTime? from, DateTime? to)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportsWithMatrixForTree";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("defaultReportId", defaultReportId),
                new RestParameter("defaultFolderId", defaultFolderId),
                new RestParameter("currentFolderId", currentFolderId),
                new RestParameter("includeFolderDefaultReports", includeFolderDefaultReports),
                new RestParameter("includeFavorites", includeFavorites),
                new RestParameter("includeSnapshots", includeSnapshots),
                new RestParameter("from", from),
                new RestParameter("to", to),
            };
            return RestServiceHelper.Call<ReportForTree[]>(url, parameters);
        }

        /// <summary>
        /// Sends a single folderId with the snapshot flag and the nullable date range; the three
        /// keys after folderId match the tail of GetReportsForTree.
        /// </summary>
        public ReportForTree[] GetFolderReportsForTree(AbstractUserContext userContext, String folderId, bool includeSnapshots, DateTime? from, DateTime? to)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetFolderReportsForTree";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("includeSnapshots", includeSnapshots),
                new RestParameter("from", from),
                new RestParameter("to", to),
            };
            return RestServiceHelper.Call<ReportForTree[]>(url, parameters);
        }

        /// <summary>
        /// Sends defaultFolderId, currentFolderId and includeFavorites;
        /// BuildChartsSourcesFromMatrices sends the identical set, differing only by path.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromReports(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildChartsSourcesFromReports";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("defaultFolderId", defaultFolderId),
                new RestParameter("currentFolderId", currentFolderId),
                new RestParameter("includeFavorites", includeFavorites),
            };
            return RestServiceHelper.Call<ChartSourceForTree[]>(url, parameters);
        }

        /// <summary>
        /// Same keys as BuildChartsSourcesFromReports; only the path literal differs.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromMatrices(AbstractUserContext userContext, string defaultFolderId, string currentFolderId, bool includeFavorites)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildChartsSourcesFromMatrices";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("defaultFolderId", defaultFolderId),
                new RestParameter("currentFolderId", currentFolderId),
                new RestParameter("includeFavorites", includeFavorites),
            };
            return RestServiceHelper.Call<ChartSourceForTree[]>(url, parameters);
        }

        /// <summary>
        /// Narrows the source to one reportId with the useMatrix flag; the result type matches the
        /// other chart-source methods.
        /// </summary>
        public ChartSourceForTree[] BuildChartsSourcesFromReport(AbstractUserContext userContext, string reportId, bool useMatrix)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/BuildChartsSourcesFromReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("useMatrix", useMatrix),
            };
            return RestServiceHelper.Call<ChartSourceForTree[]>(url, parameters);
        }

        /// <summary>
        /// Keyed by reportId and folderId, whereas ComputeReportViewInfoMatrix keys on a context
        /// id; both read the reply as Output.
        /// </summary>
        public Output ComputeMatrix(AbstractUserContext userContext, String reportId, String folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ComputeMatrix";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<Output>(url, parameters);
        }

        /// <summary>
        /// Same keys as ComputeMatrix; only the path differs, and the reply is also read as Output.
        /// </summary>
        public Output GetAggregationOutput(AbstractUserContext userContext, string reportId, string folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetAggregationOutput";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<Output>(url, parameters);
        }

        /// <summary>
        /// Report-id-based form of GetReportViewMatrixIntersectionData; note the result type here
        /// is ViewReportResultData, not ReportViewResult.
        /// </summary>
        public ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetMatrixIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("folderId", folderId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<ViewReportResultData>(url, parameters);
        }

        /// <summary>
        /// Same keys and result type as GetMatrixIntersectionData; only the path literal differs.
        /// </summary>
        public ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetAggregationIntersectionData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("folderId", folderId),
                new RestParameter("intersection", intersection),
            };
            return RestServiceHelper.Call<ViewReportResultData>(url, parameters);
        }

        /// <summary>
        /// Sends the user context and context id; the reply is read as ReportFieldInfo[].
        /// </summary>
        public ReportFieldInfo[] GetFields(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetFields";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<ReportFieldInfo[]>(url, parameters);
        }

        /// <summary>
        /// Sends only the type name string with the user context and no context id; the reply is
        /// read as AbstractDimension[].
        /// </summary>
        public AbstractDimension[] GetDimensionsForType(AbstractUserContext userContext, String fullTypeName)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetDimensionsForType";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("fullTypeName", fullTypeName),
            };
            return RestServiceHelper.Call<AbstractDimension[]>(url, parameters);
        }

        /// <summary>
        /// Same five keys as CreateMatrixDimension; this form reads the reply back as a String,
        /// while the other discards it.
        /// </summary>
        public String CreateAndEditMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/CreateAndEditMatrixDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("dimensionType", dimensionType),
                new RestParameter("field", field),
                new RestParameter("isRowDimension", isRowDimension),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Void twin of CreateAndEditMatrixDimension with the identical key set.
        /// </summary>
        public void CreateMatrixDimension(AbstractUserContext userContext, string reportViewContextId, string dimensionType, string field, bool isRowDimension)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/CreateMatrixDimension";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("dimensionType", dimensionType),
                new RestParameter("field", field),
                new RestParameter("isRowDimension", isRowDimension),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the configuration with the context id and reads nothing back; SaveReportAs adds
        /// reportName and shared and returns a ReportViewContext.
        /// </summary>
        public void SaveReport(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/SaveReport";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Adds reportName and the shared flag to the SaveReport keys; the returned
        /// ReportViewContext is passed back without extracting its id.
        /// </summary>
        public ReportViewContext SaveReportAs(AbstractUserContext userContext, String reportViewContextId, String reportName, ReportViewConfiguration configuration, bool shared)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/SaveReportAs";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("reportName", reportName),
                new RestParameter("configuration", configuration),
                new RestParameter("shared", shared),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Sends only the context id; nothing is read back.
        /// </summary>
        public void DiscardChanges(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DiscardChanges";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Same two keys as DiscardChanges; only the path literal differs.
        /// </summary>
        public void DiscardDrillDownChanges(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DiscardDrillDownChanges";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Keys are sent in the order folderId then reportId, the reverse of the signature-order
        /// pattern used by many report-id methods, plus historicalValueSourceId.
        /// </summary>
        public ReportSummary GetReportSummary(AbstractUserContext userContext, String folderId, String reportId, string historicalValueSourceId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportSummary";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("reportId", reportId),
                new RestParameter("historicalValueSourceId", historicalValueSourceId),
            };
            return RestServiceHelper.Call<ReportSummary>(url, parameters);
        }

        /// <summary>
        /// Same folderId and reportId as GetReportSummary, but with a nullable snapshot date range
        /// in place of historicalValueSourceId.
        /// </summary>
        public ReportSummary GetReportSummaryBySnapshot(AbstractUserContext userContext, String folderId, String reportId, DateTime? snapshotsFrom, DateTime? snapshotsTo)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportSummaryBySnapshot";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("folderId", folderId),
                new RestParameter("reportId", reportId),
                new RestParameter("snapshotsFrom", snapshotsFrom),
                new RestParameter("snapshotsTo", snapshotsTo),
            };
            return RestServiceHelper.Call<ReportSummary>(url, parameters);
        }

        /// <summary>
        /// The column description is a String sent under the exact key columInfo, along with
        /// isCalculated; the String reply is returned unparsed.
        /// </summary>
        public String AddColumn(AbstractUserContext userContext, String reportViewContextId, String columInfo, bool isCalculated)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/AddColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columInfo", columInfo),
                new RestParameter("isCalculated", isCalculated),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends a ColumnInfo[] under columnsInfo and reads a ReportColumnInfo[] back; there is no
        /// check that the two arrays match in length.
        /// </summary>
        public ReportColumnInfo[] AddColumns(AbstractUserContext userContext, String reportViewContextId, ColumnInfo[] columnsInfo)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/AddColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnsInfo", columnsInfo),
            };
            return RestServiceHelper.Call<ReportColumnInfo[]>(url, parameters);
        }

        /// <summary>
        /// Sends the context id and columnId; the String reply is returned unparsed.
        /// </summary>
        public String EditColumn(AbstractUserContext userContext, string reportViewContextId, string columnId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/EditColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnId", columnId),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Single-column form; DeleteColumns sends a string[] under columnIds instead.
        /// </summary>
        public void DeleteColumn(AbstractUserContext userContext, string reportViewContextId, string columnId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DeleteColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnId", columnId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// The columnIds array is sent whole; an empty array is forwarded as empty, with no
        /// short-circuit here.
        /// </summary>
        public void DeleteColumns(AbstractUserContext userContext, string reportViewContextId, string[] columnIds)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/DeleteColumns";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnIds", columnIds),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends only the context id and reads the reply as ReportViewInfo, the same type
        /// GetReportViewInfo returns.
        /// </summary>
        public ReportViewInfo UpdateReportViewContextUserAccess(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateReportViewContextUserAccess";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<ReportViewInfo>(url, parameters);
        }

        /// <summary>
        /// Sends only the context id and no user context, so the request carries a single key.
        /// </summary>
        public ReportDefinition GetReportDefinitionByContextId(String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportDefinitionByContextId";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<ReportDefinition>(url, parameters);
        }

        /// <summary>
        /// Sends the query string whole under queryString; nothing is read back.
        /// </summary>
        public void ProcessQueryStringForReportContext(AbstractUserContext userContext, String reportViewContextId, String queryString)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ProcessQueryStringForReportContext";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("queryString", queryString),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Keys on reportId, handlerId and folderId; the reply is read as FileData.
        /// </summary>
        public FileData ProcessReportForOutput(AbstractUserContext userContext, String reportId, String handlerId, String folderId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ProcessReportForOutput";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportId", reportId),
                new RestParameter("handlerId", handlerId),
                new RestParameter("folderId", folderId),
            };
            return RestServiceHelper.Call<FileData>(url, parameters);
        }

        /// <summary>
        /// Context-based form of ProcessReportForOutput, keyed by reportViewContextId and handlerId
        /// with no folderId.
        /// </summary>
        public FileData ProcessReportContextForOutput(AbstractUserContext userContext, String reportViewContextId, String handlerId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ProcessReportContextForOutput";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("handlerId", handlerId),
            };
            return RestServiceHelper.Call<FileData>(url, parameters);
        }

        /// <summary>
        /// The default false is bound at compile time from the declaration the call resolves to, so
        /// a call made through IReportViewService uses the interface's default; the value is always
        /// sent either way.
        /// </summary>
        public String AdjustColumnProperties(AbstractUserContext userContext, String reportViewContextId, String columnId, bool isHideFieldNameProperty = false)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/AdjustColumnProperties";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnId", columnId),
                new RestParameter("isHideFieldNameProperty", isHideFieldNameProperty),
            };
            return RestServiceHelper.Call<String>(url, parameters);
        }

        /// <summary>
        /// Sends the context id and reads the reply as DataPair[].
        /// </summary>
        public DataPair[] GetRuntimeFiltersData(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetRuntimeFiltersData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<DataPair[]>(url, parameters);
        }

        /// <summary>
        /// Same keys as GetRuntimeFiltersData, but the reply is read as RuntimeFilterInfo[].
        /// </summary>
        public RuntimeFilterInfo[] GetRuntimeFiltersDisplayValue(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetRuntimeFiltersDisplayValue";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<RuntimeFilterInfo[]>(url, parameters);
        }

        /// <summary>
        /// The user context goes under the key "context" here, not "userContext" as in most
        /// methods, because the key follows the parameter name.
        /// </summary>
        public ValidationIssue[] ValidateAndSaveRow(AbstractUserContext context, string reportViewContextId, string rowId, DataPair[] valuesToUpdate)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ValidateAndSaveRow";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("rowId", rowId),
                new RestParameter("valuesToUpdate", valuesToUpdate),
            };
            return RestServiceHelper.Call<ValidationIssue[]>(url, parameters);
        }

        /// <summary>
        /// Calling with four arguments sends pageIndex 1 and isInDesignMode false, since both keys
        /// are always added; through the interface, the interface's own defaults apply instead.
        /// </summary>
        public GridViewResultData GetGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetGridViewResultData";
            // Like ValidateAndSaveRow, the grid methods send the user context under the key
            // "context".
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("selectionParams", selectionParams),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("isInDesignMode", isInDesignMode),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// Sends the user context under key "context" with imageId; the reply is read as byte[].
        /// </summary>
        public byte[] GetImageDataById(AbstractUserContext context, string imageId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetImageDataById";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("imageId", imageId),
            };
            return RestServiceHelper.Call<byte[]>(url, parameters);
        }

        /// <summary>
        /// Adds reportTextOutputType, defaulting to ReportTextOutputType.Data, to the
        /// GetGridViewResultData keys; a four-argument call sends 1, false and Data.
        /// </summary>
        public GridViewResultData UpdateGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateGridViewResultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("selectionParams", selectionParams),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("isInDesignMode", isInDesignMode),
                new RestParameter("reportTextOutputType", reportTextOutputType),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// Same seven keys and defaults as UpdateGridViewResultData; only the path literal differs.
        /// </summary>
        public GridViewResultData UpdateDrillDownGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateDrillDownGridViewResultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("selectionParams", selectionParams),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("isInDesignMode", isInDesignMode),
                new RestParameter("reportTextOutputType", reportTextOutputType),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// The ReportColumnInfo[] is sent in the order given; this method does not sort or renumber
        /// it.
        /// </summary>
        public void UpdateColumnsPosition(AbstractUserContext userContext, string reportViewContextId, ReportColumnInfo[] columns)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateColumnsPosition";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columns", columns),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Same two keys as ClearReportFilters; only the path literal tells the two operations
        /// apart.
        /// </summary>
        public void ResetReportFilters(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ResetReportFilters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Mirrors ResetReportFilters key for key and reads nothing back.
        /// </summary>
        public void ClearReportFilters(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/ClearReportFilters";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Adds columnId to the keys of GetRuntimeFiltersDisplayValue and returns the same
        /// RuntimeFilterInfo[] type.
        /// </summary>
        public RuntimeFilterInfo[] GetRuntimeFilterDataByColumn(AbstractUserContext userContext, string reportViewContextId, string columnId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetRuntimeFilterDataByColumn";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("columnId", columnId),
            };
            return RestServiceHelper.Call<RuntimeFilterInfo[]>(url, parameters);
        }

        /// <summary>
        /// Sends seven keys including parentId and the string[] expandedRows; the array is passed
        /// whole, null included.
        /// </summary>
        public GridViewResultData GetHierarchicalViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, string parentId, int pageIndex, string[] expandedRows)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetHierarchicalViewResultData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("context", context),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("selectionParams", selectionParams),
                new RestParameter("parentId", parentId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("expandedRows", expandedRows),
            };
            return RestServiceHelper.Call<GridViewResultData>(url, parameters);
        }

        /// <summary>
        /// Sends only the context id and reads back a ReportViewContext.
        /// </summary>
        public ReportViewContext GetReportViewContextById(AbstractUserContext userContext, string reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportViewContextById";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Same keys as LoadReportData, but the reply is read as ReportViewContext rather than
        /// ReportViewResult.
        /// </summary>
        public ReportViewContext GetReportViewData(AbstractUserContext userContext, string reportViewContextId, int pageIndex, ReportTextOutputType textOutputType)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetReportViewData";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("pageIndex", pageIndex),
                new RestParameter("textOutputType", textOutputType),
            };
            return RestServiceHelper.Call<ReportViewContext>(url, parameters);
        }

        /// <summary>
        /// Sends a configuration and reads a ReportViewConfiguration back; the returned object is
        /// separate from the one passed in unless the helper reuses it.
        /// </summary>
        public ReportViewConfiguration GetGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetGridViewConfiguration";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
            };
            return RestServiceHelper.Call<ReportViewConfiguration>(url, parameters);
        }

        /// <summary>
        /// Same keys as GetGridViewConfiguration; only the path literal differs.
        /// </summary>
        public ReportViewConfiguration GetDrillDownGridViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration, int pageIndex)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/GetDrillDownGridViewConfiguration";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
                new RestParameter("pageIndex", pageIndex),
            };
            return RestServiceHelper.Call<ReportViewConfiguration>(url, parameters);
        }

        /// <summary>
        /// Sends the configuration with the context id and reads nothing back.
        /// </summary>
        public void UpdateReportViewConfiguration(AbstractUserContext userContext, string reportViewContextId, ReportViewConfiguration configuration)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/UpdateReportViewConfiguration";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
                new RestParameter("configuration", configuration),
            };
            RestServiceHelper.Call(url, parameters);
        }

        /// <summary>
        /// Sends the context id and returns the bool from Call&lt;bool&gt; directly.
        /// </summary>
        public bool IsReportViewContextCacheOwner(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/IsReportViewContextCacheOwner";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

        /// <summary>
        /// Same two keys as IsReportViewContextCacheOwner; the bool reply is returned unchanged.
        /// </summary>
        public bool RemoveReportViewContextOwner(AbstractUserContext userContext, String reportViewContextId)
        {
            string url = ServiceBaseUrl + @"/API/ReportViewService/JS/RemoveReportViewContextOwner";
            RestParameter[] parameters = new RestParameter[]
            {
                new RestParameter("userContext", userContext),
                new RestParameter("reportViewContextId", reportViewContextId),
            };
            return RestServiceHelper.Call<bool>(url, parameters);
        }

    }
}

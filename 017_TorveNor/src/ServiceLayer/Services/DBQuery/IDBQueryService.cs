/*
 * A WCF contract for ad hoc database queries. It lists connection strings, tables and views, and
 * saves, lists and fetches query definitions. A run is then addressed by its query id, to read
 * results, read a page, download a CSV stream or cancel.
 */
using System.IO;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [ServiceContract]
    public interface IDBQueryService
    {
        [OperationContract]
        ConnectionString[] GetConnectionStrings(AbstractUserContext userContext);

        [OperationContract]
        void UpdateQuery(AbstractUserContext userContext, DatabaseQueryDto query);

        [OperationContract]
        DatabaseQueryDto AddNewQuery(AbstractUserContext userContext, DatabaseQueryDto query);

        [OperationContract]
        DatabaseQueryDto[] GetSavedQueryList(AbstractUserContext userContext);

        [OperationContract]
        Table[] GetTables(AbstractUserContext userContext, string connectionStringId);

        [OperationContract]
        Table[] GetViews(AbstractUserContext userContext, string connectionStringId);

        [OperationContract]
        RunQueryResultsDto RunQuery(AbstractUserContext userContext, RunQueryParams param);

        [OperationContract]
        SqlQueryDto GetQueryResults(AbstractUserContext userContext, string queryId);

        /// <summary>
        /// pageNumber and pageSize are plain ints, and the contract sets no base or range for them.
        /// </summary>
        [OperationContract]
        Page GetResultsPage(AbstractUserContext userContext, string queryId, int pageNumber, int pageSize);

        [OperationContract]
        SqlQueryDto CancelQuery(AbstractUserContext userContext, string queryId);

        /// <summary>
        /// The only operation here that takes no AbstractUserContext; it is keyed only by query id
        /// and a name.
        /// </summary>
        [OperationContract]
        Stream DownloadAsCsv(string queryId, string name);

        [OperationContract]
        DatabaseQueryDto GetByID(AbstractUserContext userContext, string id);

        [OperationContract]
        DatabaseQueryDto[] GetRecents(AbstractUserContext userContext);

        [OperationContract]
        bool ContainsResult(AbstractUserContext userContext, string id);
    }
}

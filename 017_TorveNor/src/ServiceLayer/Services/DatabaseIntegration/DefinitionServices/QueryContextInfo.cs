using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// The query being edited against one database connection, kept behind a context id while the
    /// editor is open (see QueryDefinitionService.GetQueryContextId), with the last preview of its
    /// result.
    /// </summary>
    public class QueryContextInfo
    {
        public QueryContextInfo(string databaseId)
        {
            this.Connection = DatabaseDataService.Instance.GetDataBaseData(UserContextHolder.GetCurrent(), databaseId);
        }

        public DatabaseData Connection { get; private set; }

        public string Query { get; set; }

        public QueryContextParameter[] Parameters { get; set; }

        /// <summary>
        /// In seconds; null keeps the command's default.
        /// </summary>
        public int? Timeout { get; set; }

        public bool ReturnData { get; set; }

        public bool OutputCount { get; set; }

        public QueryPreview Preview { get; private set; }

        public void SetPreview(QueryPreview preview)
        {
            this.Preview = preview;
        }
    }
}

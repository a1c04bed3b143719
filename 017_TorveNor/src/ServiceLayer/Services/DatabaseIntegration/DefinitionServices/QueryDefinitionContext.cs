/*
 * Edits one query definition through a property editor. Init either starts a blank definition or
 * copies a stored one into the editable properties. Store writes them back and saves through
 * QueryDefinitionService. For a new query, ReloadConnectionInfo fills FolderId from the chosen
 * connection. Unless a caller sets FolderId itself, it should therefore run before Store. The
 * query field is the only state that tells Store whether to add or to update.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// Server-side editor of one query definition: a new one after Init(connectionContextId), the
    /// stored one after Init(connectionContextId, objectId). Store saves it through
    /// QueryDefinitionService, which builds its data type when it returns data.
    /// </summary>
    [ValidationRules]
    public class QueryDefinitionContext : IDatabaseDefinitionContext
    {
        private string connectionContextId;
        private DatabaseQueryDefinition query;

        [PropertyHidden]
        public string FolderId { get; set; }

        [PropertyClassification(new string[] { "Query Definition" }, "Name", 0)]
        [RequiredProperty("Name is required")]
        public string Name { get; set; }

        [PropertyClassification(new string[] { "Query Definition" }, "Query", 1)]
        [RequiredProperty("Query is required")]
        public string Query { get; set; }

        [PropertyClassification(new string[] { "Query Definition" }, "Parameters", 2)]
        public QueryParameterDefinition[] Parameters { get; set; }

        [PropertyClassification(new string[] { "Query Definition" }, "Returns Data", 3)]
        public bool ReturnsData { get; set; }

        [PropertyClassification(new string[] { "Query Definition" }, "Output Count", 4)]
        public bool OutputCount { get; set; }

        public void Init(string connectionContextId)
        {
            this.connectionContextId = connectionContextId;
            // Clearing query makes the next Store add a new definition, even if this context held
            // another one before.
            this.query = null;
        }

        public void Init(string connectionContextId, string objectId)
        {
            this.connectionContextId = connectionContextId;
            this.query = new ORM<DatabaseQueryDefinition>().Fetch(objectId, false, false);
            // Failing here on an unknown id keeps a later Store from quietly adding a new
            // definition instead of updating.
            if (this.query == null)
                throw new LoggedException("could not find query definition with id " + objectId);

            this.FolderId = this.query.EntityFolderID;
            this.Name = this.query.EntityName;
            this.Query = this.query.Query;
            // Parameters receives the stored array itself, not a copy, so changes to its items
            // reach the loaded definition even before Store.
            this.Parameters = this.query.Keys;
            this.ReturnsData = this.query.ReturnsData;
            this.OutputCount = this.query.OutputCount;
        }

        public void Store()
        {
            // For example, after Init(connectionContextId) alone, query is null, so isNew is true
            // and AddQuery runs with the current FolderId.
            bool isNew = this.query == null;
            DatabaseQueryDefinition definition = this.query ?? new DatabaseQueryDefinition();
            definition.EntityName = this.Name;
            definition.Query = this.Query;
            // A null Parameters is saved as an empty array. Output option, type name, header row
            // and delimiter on a loaded definition stay as they were.
            definition.Keys = this.Parameters ?? new QueryParameterDefinition[0];
            definition.ReturnsData = this.ReturnsData;
            definition.OutputCount = this.OutputCount;

            // Both calls use the current user context from UserContextHolder, not one passed in.
            if (isNew)
                QueryDefinitionService.Instance.AddQuery(UserContextHolder.GetCurrent(), this.FolderId, definition, null);
            else
                QueryDefinitionService.Instance.UpdateQuery(UserContextHolder.GetCurrent(), definition, null);
            // Keeping the saved definition makes a second Store update it instead of adding a
            // duplicate.
            this.query = definition;
        }

        /// <summary>
        /// A new query is saved under the folder of the connection chosen in the connection
        /// context; a stored one keeps its folder.
        /// </summary>
        public void ReloadConnectionInfo()
        {
            // The early return also covers a missing connection context id. In both cases FolderId
            // stays as Init or the caller left it.
            if (this.query != null || string.IsNullOrEmpty(this.connectionContextId))
                return;

            IDatabaseDataContext connection = DatabaseIntegrationService.GetDatabaseContextById(this.connectionContextId);
            DatabaseData data = connection == null ? null : connection.GetDatabaseData();
            Folder.Folder folder = data == null ? null : data.GetEntity<Folder.Folder>();
            // A null anywhere along the connection, its DatabaseData or its folder leaves FolderId
            // unchanged.
            if (folder != null)
                this.FolderId = folder.FolderID;
        }
    }
}

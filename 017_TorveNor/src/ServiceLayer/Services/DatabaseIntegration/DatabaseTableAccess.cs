namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// An access step offered for a table or view, made from one of its access definitions.
    /// </summary>
    public class DatabaseTableAccess
    {
        public DatabaseTableAccess(DatabaseTableAccessDefinition definition)
        {
            this.EntityName = definition.Name;
        }

        public string EntityName { get; private set; }
    }
}

/*
 * Reads the schema name and replaces it with a new one.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    public interface ICanModifySchema
    {
        void ChangeSchema(string newSchemaName);
        string GetSchema();
    }
}

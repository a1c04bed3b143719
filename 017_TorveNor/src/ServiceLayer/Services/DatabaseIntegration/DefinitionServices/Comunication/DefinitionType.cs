/*
 * Definition kinds: database, table or procedure; Database is 0.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.Comunication
{
    public enum DefinitionType
    {
        Database,
        Table,
        Procedure
    } // enum DefinitionType
}

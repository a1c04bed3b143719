/*
 * Database object kinds, with Query listed alongside tables, views and procedures.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    public enum DatabaseObjectType
    {
        Table,
        View,
        Procedure,
        Query
    } // enum DatabaseObjectType
}

/*
 * Empty marker interface implemented by the MySQL, Oracle and Postgres connection contexts.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    internal interface IDatabaseConnectionContext
    {
    }
}

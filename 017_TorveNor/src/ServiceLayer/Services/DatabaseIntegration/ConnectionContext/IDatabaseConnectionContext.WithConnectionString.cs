/*
 * Exposes a single read-only connection string.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    public interface IDatabaseConnectionContext
    {
        string ConnectionString { get; }
    }
}

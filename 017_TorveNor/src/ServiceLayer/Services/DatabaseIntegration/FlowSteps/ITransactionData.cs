/*
 * A single member that hands out an IDatabaseServer.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    public interface ITransactionData
    {
        IDatabaseServer GetDatabaseServer();
    }
}

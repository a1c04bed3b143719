/*
 * A named connection that returns its DatabaseData, plus a TestConnection that returns a string;
 * it does not extend IDatabaseConnectionContext.
 */
using System;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    public interface IDatabaseDataContext
    {
        string ConnectionString { get; }
        string ConnectionName { get; }

        DatabaseData GetDatabaseData();
        String TestConnection();
    }
}

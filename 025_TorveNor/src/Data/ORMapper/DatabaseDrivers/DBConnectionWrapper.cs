/*
 * Wraps a connection and returns the underlying native IDbConnection on request.
 */
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface DBConnectionWrapper
    {
        IDbConnection GetNativeConnection();
    }
}

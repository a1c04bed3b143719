/*
 * Wraps a command and returns the underlying native IDbCommand on request.
 */
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IDBCommandWrapper
    {
        IDbCommand GetNativeCommand();
    }
}

/*
 * A delegate that runs a SQL statement with no result set and returns a long.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public delegate long RunUpdateQueryDelegate(NoReturnSqlStatement query);
}

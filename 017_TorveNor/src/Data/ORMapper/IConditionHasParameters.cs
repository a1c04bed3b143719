/*
 * Condition that exposes its parameters as DataPairs for a given IORMDatabaseInterface driver.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public interface IConditionHasParameters
    {
        DataPair[] GetParametersAsPairs( IORMDatabaseInterface driver );
    }
}

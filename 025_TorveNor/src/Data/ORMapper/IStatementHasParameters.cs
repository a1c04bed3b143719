/*
 * A statement that yields its parameters as DataPair values for a given driver, shaped like
 * IConditionHasParameters.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
    public interface IStatementHasParameters
    {
        DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver);
    }
}

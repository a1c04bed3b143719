/*
 * A condition that yields its parameters as DataPair values for a given driver.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
	 public interface IConditionHasParameters
     {
		 DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver);
     }
}

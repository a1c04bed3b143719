/*
 * Declares an authenticated WCF contract for running a matrix rule and managing its stored input
 * data. A rule runs with no data, with a DataPair array, from stored input data or from a
 * registered input context, and each run returns one DataPair. RegisterContextProviderForInputData
 * returns a context id string. The context-based operations take a contextId, and
 * UnRegisterContextProviderForInputs releases it.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.ServiceModel;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Execution
{
	[ServiceContract()]
	public interface IMatrixRuleExecutionService : IAuthenticatedService
	{
		[OperationContract()]
		DataPair RunMatrixRule(AbstractUserContext userContext, string matrixRuleId);

		[OperationContract()]
		DataPair RunMatrixRuleWithData(AbstractUserContext userContext, string matrixRuleId, DataPair[] data);

		[OperationContract()]
		DataPair RunMatrixRuleFromStoredData(AbstractUserContext userContext, string inputDataId);

		[OperationContract()]
		DataPair RunMatrixRuleFromInputContext(AbstractUserContext userContext, string matrixRuleId, string contextId);

		[OperationContract()]
		DataDescription[] GetMatrixRuleInputs(AbstractUserContext userContext, string matrixRuleId);
		
		[OperationContract()]
		string RegisterContextProviderForInputData(AbstractUserContext userContext, string inputDataId);

		[OperationContract()]
		void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId);

		[OperationContract()]
		DataPair[] GetInputDataValues(AbstractUserContext userContext, string ruleInputDataId);

		[OperationContract()]
		DataPair[] GetInputDataValuesFromContext(AbstractUserContext userContext, string contextId);
		
		[OperationContract()]
		void SaveRuleInputData(AbstractUserContext userContext, string ruleInputDataId, DataPair[] values);

		/// <summary>
		/// Stores values under a folder and a name for a given matrix rule and returns a string.
		/// SaveRuleInputData instead takes an existing ruleInputDataId.
		/// </summary>
		[OperationContract()]
		string AddRuleInputData(AbstractUserContext userContext, string folderId, string matrixRuleId, string name, DataPair[] values);

		/// <summary>
		/// Returns SampleSetDataCoverage, while IRuleExecutionService.RunSampleSet returns
		/// RuleSampleSetEvaluation for the same arguments.
		/// </summary>
		[OperationContract()]
		SampleSetDataCoverage RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId);
	}
}

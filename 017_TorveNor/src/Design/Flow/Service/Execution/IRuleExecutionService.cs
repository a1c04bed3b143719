/*
 * Declares an authenticated WCF contract for running a rule and managing its stored input data. It
 * parallels IMatrixRuleExecutionService, but it has no operation that registers a context
 * provider, only one that unregisters it.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.Samples;

namespace TorveNor.Design.Flow.Service.Execution
{
	[ServiceContract()]
	public interface IRuleExecutionService : IAuthenticatedService
	{
		[OperationContract()]
		DataPair RunRule(AbstractUserContext userContext, string ruleId);

		/// <summary>
		/// The params keyword lets in-process callers list DataPair arguments one by one. Over WCF
		/// the parameter is an ordinary array.
		/// </summary>
		[OperationContract()]
		DataPair RunRuleWithData(AbstractUserContext userContext, string ruleId, params DataPair[] data);

		[OperationContract()]
		DataPair RunRuleFromStoredData(AbstractUserContext userContext, string ruleInputDataId);

		[OperationContract()]
		DataDescription[] GetRuleInputs(AbstractUserContext userContext, string ruleId);

		[OperationContract()]
		void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId);

		[OperationContract()]
		DataPair[] GetRuleInputDataValues(AbstractUserContext userContext, string ruleInputDataId);

		[OperationContract()]
		void SaveRuleInputData(AbstractUserContext userContext, string ruleInputDataId, DataPair[] values);

		/// <summary>
		/// Has the same shape as the matrix rule version: it takes a folder, a rule id, a name and
		/// values, and returns a string.
		/// </summary>
		[OperationContract()]
		string AddRuleInputData(AbstractUserContext userContext, string folderId, string ruleId, string name, DataPair[] values);

		[OperationContract()]
		SampleCategory SetReportSampleSetProvider(AbstractUserContext user, string ruleId, string reportId);

		[OperationContract()]
		RuleSampleSetEvaluation RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId);
	}
}

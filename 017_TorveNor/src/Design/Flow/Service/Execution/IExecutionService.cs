/*
 * Declares a WCF contract that lists the inputs for a mapping context and registers context
 * providers for them. The register operations return a context id, which
 * UnRegisterContextProviderForInputs takes back. The Exclude variant also takes an editing context
 * id and parameter names.
 */
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
	[ServiceContract()]
	public interface IExecutionService
	{
		[OperationContract()]
		DataDescription[] GetInputs(AbstractUserContext context, MappingContext mapping);

		[OperationContract()]
		string RegisterContextProviderForInputsWithExclude(AbstractUserContext context, MappingContext mapping, string editingContextId, string[] excludedParameters);
		[OperationContract()]
		string RegisterContextProviderForInputs(AbstractUserContext context, MappingContext mapping);

		[OperationContract()]
		void UnRegisterContextProviderForInputs(AbstractUserContext context, MappingContext mapping, string contextId);
	}
}

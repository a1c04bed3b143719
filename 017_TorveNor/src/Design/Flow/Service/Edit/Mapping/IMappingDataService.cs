/*
 * Declares a WCF contract for setting mappings and looking up suggestions. Unlike the designer
 * services, it does not extend IAuthenticatedService, though each operation still takes an
 * AbstractUserContext.
 */
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
	[ServiceContract()]
	public interface IMappingDataService
	{
		[OperationContract()]
		void SetMapping(AbstractUserContext userContext, MappingContext mappingContext, string editingContext, string[] path, string mappingType, string value);

		[OperationContract()]
		DataPair[] GetSuggestions(AbstractUserContext userContext, MappingContext mappingContext, string searchString, int maxLevels);


		/// <summary>
		/// AddInput bundles its arguments in one AddInputParams object instead of separate
		/// parameters.
		/// </summary>
		[OperationContract()]
		void AddInput(AbstractUserContext userContext, AddInputParams param);
	}
}

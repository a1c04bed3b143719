/*
 * Defines a data-contract action type that passes its name, description and category to the base
 * and sets its handler from the default type name built for "SearchRuleAction".
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
	[DataContract]
	public class SearchRuleAction : BaseActionType
	{
		public SearchRuleAction(string name, string description, string category)
			: base(name, description, category)
		{
			this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SearchRuleAction");
		}
	}
}

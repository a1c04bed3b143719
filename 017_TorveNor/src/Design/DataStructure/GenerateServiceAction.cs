/*
 * Defines a data-contract action: the constructor hands the base a title, a description and null,
 * then sets SilverLightActionHandler from
 * GetDefaultTypeAssemblyQualifiedName("GenerateServiceActionHandler").
 */
namespace TorveNor.Design.DataStructure
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class GenerateServiceAction : ServiceLayer.Actions.BaseActionType
	{
		public GenerateServiceAction() : base("Generate DataStructure Code", "Generates the defined data structure with option for service and actions", null)
		{
			this.SilverLightActionHandler = ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GenerateServiceActionHandler");
		}
	}
}

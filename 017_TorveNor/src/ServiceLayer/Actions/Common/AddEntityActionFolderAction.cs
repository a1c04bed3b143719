using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class AddEntityActionFolderAction : EditObjectAction
	{
		/// <summary>
		/// Uses the default Silverlight handler namespace for the handler class.
		/// </summary>
		public AddEntityActionFolderAction(System.Type forType, string name, string description, string category, string title, object value, SetValueDelegate setValue)
			: base(forType, name, description, category, title, value, setValue)
		{
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("AddEntityFolderActionHandler");

			// Only a SAVE button name is set; a null cancel name means no cancel action is named.
			this.OkActionName = "SAVE";//This is used in the silver light action handler
			this.CancelActionName = null; //This is used in the silver light action handler
		}
	}
}

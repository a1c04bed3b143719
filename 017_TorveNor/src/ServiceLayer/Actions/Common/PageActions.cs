/*
 * Declares three fixed page-management actions with no constructor arguments. All three use the
 * "Manage" category and the "Page/Dashboard" subcategory, and each sets only a Silverlight
 * handler. Both "Create New Page" variants use the same Pages.CreatePageHandler; they differ only
 * in name and description.
 */
using System.Runtime.Serialization;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class DisplayPage : BaseActionType
	{
		public DisplayPage()
			: base("Display Existing Page", "Adds a page linked to an existing configuration item", "Manage")
		{
			SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("Pages.CreatePageFromConfigHandler");
			SubCategory = "Page/Dashboard";
		}
	}

	[DataContract]
	public class CreatePrivatePage : BaseActionType
	{
		public CreatePrivatePage()
			: base("Create New Page [Non Shared]", "Adds a page and creates a new configuration storage in current folder", "Manage")
		{
			SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("Pages.CreatePageHandler");
			SubCategory = "Page/Dashboard";
		}
	}

	[DataContract]
	public class CreatePublicPage : BaseActionType
	{
		public CreatePublicPage()
			: base("Create New Page", "Adds a page and creates a new configuration storage in shared configurations folder", "Manage")
		{
			// This uses the same handler as CreatePrivatePage; only the name and description
			// differ.
			SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("Pages.CreatePageHandler");
			SubCategory = "Page/Dashboard";
		}
	}
}

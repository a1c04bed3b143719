/*
 * Chrome layout choices, from none or off to combinations of a top bar and a folder tree shown or
 * collapsed, each labelled by its Description attribute.
 */
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
	public enum ChromeSetting
	{
		[Description("None")]
		None,
		[Description("Off")]
		Off,
		[Description("Small")]
		Small,
		[Description("Top Bar Only")]
		TopBarOnly,
		[Description("Top Bar - Folder Tree Collapsed")]
		TopBarFolderTreeCollapsed,
		[Description("No Top Bar - Has Folder Tree")]
		NoTopBarHasFolderTree,
		[Description("No Top Bar - Folder Tree Collapsed")]
		NoTopBarFolderTreeCollapsed
	}
}

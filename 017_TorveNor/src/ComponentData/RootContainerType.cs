/*
 * Root container layouts a form can use, from Canvas to SideMenu.
 */
namespace TorveNor.ComponentData
{
	public enum RootContainerType
	{
		Canvas,
		Grid,
		VerticalStack,
		HorizontalStack,
		Tabs,
		Responsive,
		GridLayout,
		SideMenu
	}
}

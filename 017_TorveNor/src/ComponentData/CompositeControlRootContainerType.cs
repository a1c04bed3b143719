/*
 * Two root container layouts for a composite control: stacked or grid.
 */
namespace TorveNor.ComponentData
{
	public enum CompositeControlRootContainerType
	{
		VerticalStack,
		GridLayout
	}
}

/*
 * Toolbox layouts for flow steps: tree or gallery.
 */
namespace TorveNor.Design.Flow
{
	public enum FlowToolboxStyle
	{
		Tree,
		Gallery
	}
}

/*
 * Three file filter choices, with All as the default value 0.
 */
namespace TorveNor.ServiceLayer.Actions.Common
{
	public enum FileFilter
	{
		All,
		Documents,
		Images
	}

}

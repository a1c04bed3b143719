/*
 * Lets a step report a default designer background color.
 */
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
	public interface IStepWithDefaultBackgroundColor
	{
		DesignerColor GetDefaultColor();
    }
}

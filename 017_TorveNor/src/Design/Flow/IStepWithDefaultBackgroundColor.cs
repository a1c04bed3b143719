/*
 * Step that supplies a default DesignerColor for its background.
 */
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{    public interface IStepWithDefaultBackgroundColor
    {
        DesignerColor GetDefaultColor();
    }
}

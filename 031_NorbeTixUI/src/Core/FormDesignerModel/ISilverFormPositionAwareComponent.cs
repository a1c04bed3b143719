/*
 * Lets a component receive its combined horizontal and vertical position flags.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormPositionAwareComponent
    {
        void SetPosition(SilverFormComponentPosition position);
    }
}

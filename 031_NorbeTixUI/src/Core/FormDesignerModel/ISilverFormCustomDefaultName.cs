/*
 * Lets a component supply its own default name.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormCustomDefaultName
    {
        string GetDefaultName();
    }
}

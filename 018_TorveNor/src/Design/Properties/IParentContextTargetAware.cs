/*
 * Lets an implementer receive its parent object through SetParent.
 */
namespace TorveNor.Design.Properties
{
    public interface IParentContextTargetAware
    {
        void SetParent(object parent);
    }
}

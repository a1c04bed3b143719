/*
 * Lets an object receive its parent, passed as an untyped object.
 */
namespace TorveNor.Design.Properties {
    public interface IParentContextTargetAware {
        void SetParent(object parent);
    }
}

/*
 * Callback through which a component is notified of its removal.
 */
namespace NorbeTix.UI.Forms
{
    public interface IOnFormComponentRemove
    {
        void OnComponentRemoved();
    }
}

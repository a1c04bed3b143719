/*
 * Container told when the tags of one of its designer elements change.
 */
namespace NorbeTix.UI.Controls
{
    public interface IDesignerElementContainer
    {
        void ElementTagsChanged(DesignerElementView view, CompactTagsViewEventArgs args);
    }
}

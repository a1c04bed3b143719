/*
 * Grid node that is given an editor host and told when it is removed.
 */
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public interface IEditorHostNode
    {
        IContextProvider ContextProvider { get; }
        PropertyNodeInformation NodeInformation { get; }

        void SetEditor(EditorHost host);
        void NodeRemoved();
    }
}

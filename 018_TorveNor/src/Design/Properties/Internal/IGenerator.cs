using System.ComponentModel;
using TorveNor.Design.ViewModels;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Objects;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This is the node node in the inheritance structure.  Really this just specifies the fundamental interface for how the
    /// InspectorStack interacts with the actual Category or Property generator nodes.
    /// </summary>
    public interface IGenerator : INotifyPropertyChanged
    {
        /// <summary>
        /// Typed as ICategoryGenerator because only that interface exposes Children. The setter
        /// lets a category attach the node after it is built.
        /// </summary>
        ICategoryGenerator Parent { get; set; }

        int SortKey { get; }

        string Label { get; }

        bool IsVisible { get; }

        // Updates this node and the whole tree under it to commit the changes to
        // any underlying data sources.  This does NOT recurse into sub-contexts (storyboard/object editors), because that 
        // would require an edit complete operation, which is different for that scenario.  So, the caller must manually check
        // for sub-contexts and manage them.
        void CompleteAllSubContexts(EditCompleteType completeType);

        // Usually the bottom layer in which this method will occur.
        void Submit();
    }
}

/*
 * Base for every generator node. Each one reports its parent category, sort key, label and
 * visibility, raises property-change notifications, and can complete sub-contexts or submit.
 */
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
    public interface IGenerator : INotifyPropertyChanged
    {
        ICategoryGenerator Parent { get; set; }
        int SortKey { get; }
        string Label { get; }
        bool IsVisible { get; }
        void CompleteAllSubContexts(EditCompleteType completeType);
        void Submit();
    }
}

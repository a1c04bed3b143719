/*
 * Shared base of the generator node types: a parent category link, a SortKey, a label, visibility,
 * sub-context completion and submit.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface IGenerator : System.ComponentModel.INotifyPropertyChanged {
        TorveNor.Design.Properties.Internal.ICategoryGenerator Parent { get; set; }
        int SortKey { get; }
        string Label { get; }
        bool IsVisible { get; }
        void CompleteAllSubContexts(EditCompleteType completeType);
        void Submit();
    }
}

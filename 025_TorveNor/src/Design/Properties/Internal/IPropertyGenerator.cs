/*
 * A single editable property node in the generator tree. It carries its label and label position,
 * an editor class or MVC view name, editor data, its value and its validation issues. The
 * index-based methods read, set, add, insert, remove and reorder the items of a list value, which
 * IsList flags. CreateValueContext and CreateListItemContext open a nested IContextProvider under
 * a parent. The matching Complete method with Saved or Canceled closes it.
 */
namespace TorveNor.Design.Properties.Internal {
    /// <summary>
    /// This handler type also serves ICategoryGenerator's PropertyValueChanged event.
    /// </summary>
    public delegate void PropertyGeneratorEventHandler(object sender , TorveNor.Design.Properties.Internal.PropertyGeneratorEventArgs args);
    public interface IPropertyGenerator : TorveNor.Design.Properties.Internal.IGenerator, System.ComponentModel.INotifyPropertyChanged {
        string DisplayLabel { get; }
        TorveNor.Design.Properties.ContextPropertyNodeLabelPosition DisplayLabelPosition { get; }
        string EditorClassName { get; }
        string MvcViewName { get; }
        System.Collections.Generic.IDictionary<string, object> EditorData { get; }
        object Value { get; set; }
        event TorveNor.Design.Properties.Internal.PropertyGeneratorEventHandler ValueChanged;
        TorveNor.Design.Properties.ValidationIssue[] ValidationIssues { get; }
        bool IsList { get; }
        TorveNor.Design.Properties.IContextProvider CreateValueContext(TorveNor.Design.Properties.IContextProvider parent);
        void CompleteValueContext(EditCompleteType completeType);
        object GetListValue(int index);
        void SetListValue(int index, object value);
        int AddListValue(string itemType);
        int InsertListValue(int index, string itemType);
        void RemoveListValue(int index);
        int MoveListItemUp(int index);
        int MoveListItemDown(int index);
        // List item editing ops
        TorveNor.Design.Properties.IContextProvider CreateListItemContext(TorveNor.Design.Properties.IContextProvider parent, int index);
        void CompleteListItemContext(int index, EditCompleteType completeType);
    }
}

/*
 * Contract for one property in a generated editor. It exposes labels, the editor class, the MVC
 * view name and editor data, plus a get/set Value that raises ValueChanged, and its validation
 * issues. Next to IsList, index-based members read, add, insert, remove and move list items.
 */
using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This is the interface that needs to be implemented to create a MVC Property editor.
    /// </summary>
    public interface IPropertyGenerator : IGenerator
    {
        string DisplayLabel { get; }
        ContextPropertyNodeLabelPosition DisplayLabelPosition { get; }
        string EditorClassName { get; }
        string MvcViewName { get; }
        IDictionary<string, object> EditorData { get; }
        object Value { get; set; }
        event PropertyGeneratorEventHandler ValueChanged;

        ValidationIssue[] ValidationIssues { get; }
        bool IsList { get; }
        /// <summary>
        /// Each Create…Context call has a Complete… counterpart that takes an EditCompleteType, and
        /// list items are matched to it by the same index.
        /// </summary>
        IContextProvider CreateValueContext(IContextProvider parent);
        void CompleteValueContext(EditCompleteType completeType);

        object GetListValue(int index);
        void SetListValue(int index, object value);
        int AddListValue(string itemType);
        int InsertListValue(int index, string itemType);
        void RemoveListValue(int index);
        int MoveListItemUp(int index);
        int MoveListItemDown(int index);
        IContextProvider CreateListItemContext(IContextProvider parent, int index);
        void CompleteListItemContext(int index, EditCompleteType completeType);
    }

    public delegate void PropertyGeneratorEventHandler(object sender, PropertyGeneratorEventArgs args);
}

/*
 * Interfaces for property nodes: IPropertyGenerator extends IGenerator with a display label and
 * its position, editor class and view names, editor data, a settable value raising ValueChanged,
 * validation issues and list-item operations. Focus, height and help key come as three separate
 * small interfaces that do not extend IPropertyGenerator.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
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
        IContextProvider CreateValueContext(IContextProvider parent);
        void CompleteValueContext(EditCompleteType completeType);

        object GetListValue(int index);
        void SetListValue(int index, object value);
        /// <summary>
        /// List operations take an index or an item type name and return an int; IContextProvider
        /// documents the matching move result as the item's new index.
        /// </summary>
        int AddListValue(string itemType);
        int InsertListValue(int index, string itemType);
        void RemoveListValue(int index);
        int MoveListItemUp(int index);
        int MoveListItemDown(int index);

        IContextProvider CreateListItemContext(IContextProvider parent, int index);
        void CompleteListItemContext(int index, EditCompleteType completeType);
    }

    public interface IPropertyGeneratorWithFocus
    {
        bool Focused { get; }
    }

    public interface IPropertyGeneratorWithHeight
    {
        /// <summary>
        /// Nullable, so an implementer can leave the height unset.
        /// </summary>
        double? Height { get; }
    }

    public interface IPropertyGeneratorWithHelpKey
    {
        string HelpKey { get; }
    }
}

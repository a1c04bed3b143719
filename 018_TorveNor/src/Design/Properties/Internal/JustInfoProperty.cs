/*
 * A read-only property generator that shows a fixed label and text value, used here for provider
 * information entries. Its editor class and view name come from a ReadonlyEditorAttribute, and
 * writes to Value are ignored. It has no list items or sub-contexts: those operations throw
 * NotSupportedException, while CompleteAllSubContexts and Submit do nothing.
 */
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
    internal class JustInfoProperty : IPropertyGenerator
    {
        private ReadonlyEditorAttribute attr;
        private string label;
        private string value;
        private int sortKey;

        /// <summary>
        /// A blank label falls back to "[Info]" and a null value to an empty string, so neither
        /// getter returns null.
        /// </summary>
        public JustInfoProperty(string label, string value, int sortKey = 0)
        {
            this.label = string.IsNullOrWhiteSpace(label) ? "[Info]" : label;
            this.value = value ?? string.Empty;
            this.sortKey = sortKey;
            this.attr = new ReadonlyEditorAttribute();
        }

        public string DisplayLabel
        {
            get { return label; }
        }

        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get { return ContextPropertyNodeLabelPosition.Left; }
        }

        public string EditorClassName
        {
            get { return attr.ClassName; }
        }

        public IDictionary<string, object> EditorData
        {
            get { return null; }
        }

        public bool IsList
        {
            get { return false; }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public string Label
        {
            get { return label; }
        }

        public string MvcViewName
        {
            get { return attr.MvcViewName; }
        }

        /// <summary>
        /// A plain auto-property; GetPath and IsChildOf in Extenders climb the tree through it.
        /// </summary>
        public ICategoryGenerator Parent
        {
            get;
            set;
        }

        public int SortKey
        {
            get { return sortKey; }
        }

        /// <summary>
        /// Returns a new empty array on each call, so there is never anything to report.
        /// </summary>
        public ValidationIssue[] ValidationIssues
        {
            get { return new ValidationIssue[0]; }
        }

        public object Value
        {
            get { return value; }
            set
            {
                // We don't do anything, really.
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyGeneratorEventHandler ValueChanged;

        public int AddListValue(string itemType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There are no sub-contexts, so completing all of them has nothing to do and does not
        /// throw, unlike the single-context completions.
        /// </summary>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
        }

        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            throw new NotSupportedException();
        }

        public void CompleteValueContext(EditCompleteType completeType)
        {
            throw new NotSupportedException();
        }

        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            throw new NotSupportedException();
        }

        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            throw new NotSupportedException();
        }

        public object GetListValue(int index)
        {
            throw new NotSupportedException();
        }

        public int InsertListValue(int index, string itemType)
        {
            throw new NotSupportedException();
        }

        public int MoveListItemDown(int index)
        {
            throw new NotSupportedException();
        }

        public int MoveListItemUp(int index)
        {
            throw new NotSupportedException();
        }

        public void RemoveListValue(int index)
        {
            throw new NotSupportedException();
        }

        public void SetListValue(int index, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is nothing to submit because the value is fixed.
        /// </summary>
        public void Submit()
        {
        }
    }
}

/*
 * A read-only property generator that shows a fixed label and text value; the intersection root
 * uses it to list provider names. Its editor class and view come from a ReadonlyEditorAttribute.
 * It is always visible with its label on the left, reports no validation issues or editor data,
 * and ignores value writes. List and sub-context operations throw NotSupportedException.
 * CompleteAllSubContexts and Submit do nothing, so code that completes or submits every property
 * in a tree can pass over it.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
    internal class JustInfoProperty : IPropertyGenerator
    {
        private ReadonlyEditorAttribute attr;
        private string label;
        private string value;
        private int sortKey;

        public JustInfoProperty(string label, string value, int sortKey = 0)
        {
            // A blank or whitespace label falls back to "[Info]" and a null value to an empty
            // string, so Label, DisplayLabel and Value never return null.
            this.label = string.IsNullOrWhiteSpace(label) ? "[Info]" : label;
            this.value = value ?? string.Empty;
            this.sortKey = sortKey;
            this.attr = new ReadonlyEditorAttribute();
        }

        #region IPropertyGenerator & IGenerator Members

        public string DisplayLabel
        {
            get
            {
                return this.label;
            }
        }

        public string EditorClassName
        {
            get
            {
                return this.attr.ClassName;
            }
        }

        public IDictionary<string, object> EditorData
        {
            get
            {
                return null;
            }
        }

        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get
            {
                return ContextPropertyNodeLabelPosition.Left;
            }
        }

        public bool IsList
        {
            get
            {
                return false;
            }
        }

        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
        }

        public string MvcViewName
        {
            get
            {
                return this.attr.MvcViewName;
            }
        }

        /// <summary>
        /// Left for the owning category to assign; this class never sets it.
        /// </summary>
        public ICategoryGenerator Parent { get; set; }

        /// <summary>
        /// Stays 0 unless the constructor receives another value; the intersection root passes
        /// none.
        /// </summary>
        public int SortKey
        {
            get
            {
                return this.sortKey;
            }
        }

        public ValidationIssue[] ValidationIssues
        {
            get
            {
                // A new empty array on each read, never null.
                return new ValidationIssue[0];
            }
        }

        public object Value
        {
            get
            {
                return this.value;
            }
            // Writes are discarded, so Value keeps returning the constructor's text.
            set
            {
            }
        }

        /// <summary>
        /// Neither event is ever raised by this class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyGeneratorEventHandler ValueChanged;

        /// <summary>
        /// IsList is false, so each list operation here throws.
        /// </summary>
        public int AddListValue(string itemType)
        {
            throw new NotSupportedException();
        }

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
        /// Nothing to commit, like CompleteAllSubContexts.
        /// </summary>
        public void Submit()
        {
        }

        #endregion
    }
}

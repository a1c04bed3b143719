/*
 * Exposes one entry of a string dictionary as an editable string property. Reads and writes go
 * straight to the caller's dictionary under the key fixed at construction, and each write raises
 * ValueChanged. Label is the raw key, while DisplayLabel is rebuilt from it on every read. Several
 * generators can share one dictionary, each bound to its own key. The list operations all throw
 * NotSupportedException, and the context and submit methods do nothing, because a plain string
 * needs neither a child editor nor a deferred commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DictionaryPropertyGenerator : IPropertyGenerator
    {
        public event PropertyGeneratorEventHandler ValueChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private IDictionary<string, string> values;
        private int sortKey;
        private string key;

        /// <summary>
        /// The dictionary is held by reference rather than copied, so edits made here are visible
        /// to its owner at once and changes made by the owner show up in the next read of Value.
        /// </summary>
        public DictionaryPropertyGenerator(IDictionary<string, string> values, string key, int sortKey)
        {
            if (values == null)
                throw new ArgumentNullException("values");
            // The key must already be present, so Value's getter finds it on first use. A null or
            // absent key raises an ArgumentException that names the "values" parameter, and this
            // class never adds keys itself.
            if (key == null || !values.ContainsKey(key))
                throw new ArgumentException("Specified key not found.", "values");

            this.values = values;
            this.sortKey = sortKey;
            this.key = key;
        }

        public string DisplayLabel
        {
            // Computed on each read by splitting the camel-case key into words and capitalising
            // the result, so it always follows Label.
            get { return StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(key, false)); }
        }

        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get { return ContextPropertyNodeLabelPosition.Unspecified; }
        }

        public string EditorClassName
        {
            // Uses the same registry editor as any plain string property, looked up on each read
            // rather than cached.
            get { return DefaultEditorRegistry.GetEditorForType(typeof(string)).ClassName; }
        }

        public string MvcViewName
        {
            get { return DefaultEditorRegistry.GetEditorForType(typeof(string)).MvcViewName; }
        }

        public IDictionary<string, object> EditorData
        {
            // No extra editor data is supplied, and the result is null rather than an empty
            // dictionary.
            get { return null; } 
        }

        public object Value
        {
            get { return values[key]; }
            set
            {
                // Only strings are accepted. A null value also fails this test, because the "is"
                // check is false for null, so an entry can never be set to null through this
                // setter.
                if (!(value is string))
                    throw new InvalidOperationException("Invalid value type.");

                values[key] = (string)value;

                // The event is raised only after the dictionary holds the new string, so handlers
                // that read Value see the updated text.
                if (ValueChanged != null)
                    ValueChanged(this, new PropertyGeneratorEventArgs(this));
            }
        }

        public ValidationIssue[] ValidationIssues
        {
            // A new empty array is returned on every read. No validation is performed on
            // dictionary entries.
            get { return new ValidationIssue[0]; }
        }

        public bool IsList
        {
            // Because IsList is false, the list members below all reject their calls with
            // NotSupportedException.
            get { return false; }
        }

        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // A string is edited inline, so there is no child context to create and completion has
            // nothing to finish.
            return null;
        }
        public void CompleteValueContext(EditCompleteType completeType)
        {
        }

        public object GetListValue(int index)
        {
            throw new NotSupportedException();
        }

        public void SetListValue(int index, object value)
        {
            throw new NotSupportedException();
        }

        public int AddListValue(string itemType)
        {
            throw new NotSupportedException();
        }

        public int InsertListValue(int index, string itemType)
        {
            throw new NotSupportedException();
        }

        public void RemoveListValue(int index)
        {
            throw new NotSupportedException();
        }

        public int MoveListItemUp(int index)
        {
            throw new NotSupportedException();
        }

        public int MoveListItemDown(int index)
        {
            throw new NotSupportedException();
        }

        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            throw new NotSupportedException();
        }
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            throw new NotSupportedException();
        }


        public ICategoryGenerator Parent { get; set; }

        public int SortKey
        {
            get
            {
                // Fixed at construction. DictionaryRootGenerator numbers the entries 0, 1, 2 and
                // so on in alphabetical key order.
                return sortKey;
            }
        }

        public string Label
        {
            // This is the raw key, unlike DisplayLabel, which is reformatted for display.
            get { return key; }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
        }


        /// <summary>
        /// There is nothing to commit here, because every write through Value has already reached
        /// the dictionary.
        /// </summary>
        public void Submit()
        {
        }
    }
}

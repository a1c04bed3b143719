/*
 * Presents one key of a shared string dictionary as a plain string property. Reads and writes go
 * straight to the dictionary, so there is no nested context and nothing to complete or submit. The
 * key must already exist when the generator is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DictionaryPropertyGenerator : IPropertyGenerator
    {
        private IDictionary<string, string> values;
        private int sortKey;
        private string key;

        public DictionaryPropertyGenerator(IDictionary<string, string> values, string key, int sortKey)
        {
            if (values == null)
                throw new ArgumentNullException("values");
            // Both a null key and a key missing from the dictionary throw here, so Value's getter
            // cannot fail at first use.
            if (key == null || !values.ContainsKey(key))
                throw new ArgumentException("Specified key not found.", "values");

            this.values = values;
            this.sortKey = sortKey;
            this.key = key;
        }
		public string DisplayLabel
		{
			// The label shown is derived from the key by splitting camel case and capitalizing;
			// Label keeps the raw key.
			get { return StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(key, false)); }
		}
		public ContextPropertyNodeLabelPosition DisplayLabelPosition
		{
			get { return ContextPropertyNodeLabelPosition.Unspecified; }
		}

		public string EditorClassName
        {
            // The editor is looked up on every read rather than cached.
            get { return DefaultEditorRegistry.GetEditorForType(typeof(string)).ClassName; }
        }

        public string MvcViewName
        {
            get { return DefaultEditorRegistry.GetEditorForType(typeof(string)).MvcViewName; }
        }

        public IDictionary<string, object> EditorData
        {
            get { return null; }
        }

        public object Value
        {
            get { return values[key]; }
            set 
            {
                // Only strings are accepted, and a null value is rejected too, since null is not a
                // string.
                if (!(value is string))
                    throw new InvalidOperationException("Invalid value type.");

                // The write goes into the dictionary shared with the other generators for the same
                // dictionary.
                values[key] = (string)value;

                if (ValueChanged != null)
                    ValueChanged(this, new PropertyGeneratorEventArgs(this));
            }
        }

        public event PropertyGeneratorEventHandler ValueChanged;

        public ValidationIssue[] ValidationIssues { get { return new ValidationIssue[0]; } }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IGenerator Members

        public ICategoryGenerator Parent { get; set; }

        public int SortKey { get { return sortKey; } }

        public string Label { get { return key; } }

        public bool IsVisible { get { return true; } }

        #endregion

        #region IPropertyGenerator Members

        public bool IsList { get { return false; } }

        /// <summary>
        /// A string value has no nested object to edit, so no context is offered.
        /// </summary>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            return null;
        }

        public void CompleteValueContext(EditCompleteType completeType)
        {
        }

        /// <summary>
        /// Every list operation throws, matching IsList being false.
        /// </summary>
        public object GetListValue(int index) { throw new NotSupportedException(); }
        public void SetListValue(int index, object value) { throw new NotSupportedException(); }
        public int AddListValue(string itemType) { throw new NotSupportedException(); }
		public int InsertListValue(int index, string itemType) { throw new NotSupportedException(); }
        public void RemoveListValue(int index) { throw new NotSupportedException(); }
        public int MoveListItemUp(int index) { throw new NotSupportedException(); }
        public int MoveListItemDown(int index) { throw new NotSupportedException(); }
        public IContextProvider CreateListItemContext(IContextProvider parent, int index){ throw new NotSupportedException(); }
        public void CompleteListItemContext(int index, EditCompleteType completeType) { throw new NotSupportedException(); }

        #endregion

        #region ICategoryGenerator Members

        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
        }

        public void Submit()
        {
        }

        #endregion
    }
}

/*
 * Exposes one entry of a string dictionary as a property edited with the registry's string editor.
 * Reads and writes go straight to the dictionary by key, and each write raises ValueChanged. It is
 * never a list and opens no sub-contexts, so list calls throw and the completion and submit
 * methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
/// <summary>
	/// An implementation of <see cref="IPropertyGenerator"/> that uses a <see cref="IDictionary{TKey,TValue}" /> object as data source.
	/// </summary>
	internal sealed class DictionaryPropertyGenerator : IPropertyGenerator
	{
		#region members
		/// <summary>
		/// May be shared with sibling generators; writes change it directly.
		/// </summary>
		private IDictionary<string, string> values;
		private int sortKey;
		private string key;
		#endregion members

		#region constructors
        /// <summary>
        /// A null key, or one the dictionary does not hold when constructed, throws.
        /// </summary>
        public DictionaryPropertyGenerator(IDictionary<string, string> values, string key, int sortKey)
		{
			if (values == null)
				throw new ArgumentNullException("values");
            if (key == null || !values.ContainsKey(key))
                throw new ArgumentException("Specified key not found.", nameof(values));
			this.values = values;
			this.sortKey = sortKey;
            this.key = key;
		}
		#endregion constructors

		#region IPropertyGenerator implementation
		public event PropertyGeneratorEventHandler ValueChanged;
		public event PropertyChangedEventHandler PropertyChanged;

		public string DisplayLabel
		{
			// Built from the key by StringUtils splitting and capitalizing; Label keeps the raw
			// key.
			get { return StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(this.key, false)); }
		}
		public ContextPropertyNodeLabelPosition DisplayLabelPosition
		{
			get { return ContextPropertyNodeLabelPosition.Unspecified; }
		}
		public string EditorClassName
		{
			// Looked up in the registry for string on each read.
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
			get { return this.values[this.key]; }
			// Only strings are accepted; null fails the check too and throws.
			set
			{
				if (!(value is string))
					throw new System.InvalidOperationException("Invalid value type.");
				this.values[this.key] = (string)value;
				if (ValueChanged != null)
					ValueChanged(this, new PropertyGeneratorEventArgs(this));
			}
		}
		public ValidationIssue[] ValidationIssues
		{
			get { return new ValidationIssue[0]; }
		}
		public bool IsList
		{
			get { return false; }
		}
		/// <summary>
		/// There is no sub-context: this returns null, and completing does nothing.
		/// </summary>
		public IContextProvider CreateValueContext(IContextProvider parent)
		{
			return null;
		}
		public void CompleteValueContext(EditCompleteType completeType)
		{
		}
		/// <summary>
		/// Every list member throws NotSupportedException, since IsList is always false.
		/// </summary>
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
			get { return this.sortKey; }
		}
		public string Label
		{
			get { return this.key; }
		}
		/// <summary>
		/// Always visible, so it keeps its parent category visible.
		/// </summary>
		public bool IsVisible
		{
			get { return true; }
		}
		#endregion ICategoryGenerator implementation
		#region ICategoryGenerator implementation
		/// <summary>
		/// There is nothing to complete or submit; each Value write has already reached the
		/// dictionary.
		/// </summary>
		public void CompleteAllSubContexts(EditCompleteType completeType)
		{
		}
        public void Submit()
        {
        }
        #endregion
	}
}

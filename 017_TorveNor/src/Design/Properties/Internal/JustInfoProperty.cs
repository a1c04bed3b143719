/*
 * A read-only property generator that shows a fixed label and text value, such as the provider
 * entries under the intersection generator's "[Context Information]" category. Every list and
 * sub-context operation throws NotSupportedException. Completion and Submit do nothing, and
 * assigning Value has no effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
	internal class JustInfoProperty : IPropertyGenerator
	{
		private ReadonlyEditorAttribute attr;

		private String label;
		private String value;
		private int sortKey;

		public JustInfoProperty(String label, String value, int sortKey = 0)
		{
			// A null or blank label is shown as "[Info]".
			this.label = String.IsNullOrWhiteSpace(label) ? "[Info]" : label;
			// A null value is shown as an empty string.
			this.value = value ?? string.Empty;
			this.sortKey = sortKey;

			// The editor class name and view name both come from this attribute.
			this.attr = new ReadonlyEditorAttribute();
		}

		public String DisplayLabel { get { return this.label; } }
		public ContextPropertyNodeLabelPosition DisplayLabelPosition { get { return ContextPropertyNodeLabelPosition.Left; } }
		public String EditorClassName { get { return this.attr.ClassName; } }
		public IDictionary<string, object> EditorData { get { return null; } }
		public Boolean IsList { get { return false; } }
		public Boolean IsVisible { get { return true; } }
		public String Label { get { return this.label; } }
		public String MvcViewName { get { return this.attr.MvcViewName; } }
		public ICategoryGenerator Parent { get; set; }
		public int SortKey { get { return this.sortKey; } }
		public ValidationIssue[] ValidationIssues { get { return new ValidationIssue[0]; } }
		/// <summary>
		/// The setter discards assigned values, so the shown text never changes.
		/// </summary>
		public Object Value { get { return this.value; } set { } }

		/// <summary>
		/// Neither event is raised anywhere in this class.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyGeneratorEventHandler ValueChanged;

		public int AddListValue(String itemType)
		{
			throw new NotSupportedException();
		}
		
		/// <summary>
		/// No sub-contexts are ever created, so there is nothing to complete.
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

		public Object GetListValue(int index)
		{
			throw new NotSupportedException();
		}

		public int InsertListValue(int index, String itemType)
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

		public void Submit()
		{
		}
	}
}

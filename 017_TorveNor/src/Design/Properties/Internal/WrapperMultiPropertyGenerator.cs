/*
 * Presents one property shared by several context providers as a single editable property for
 * multi-selection editing. Label, editor, label position, focus and height come from the first
 * node in the intersection. Value reports a common value only when every provider agrees, and
 * writing Value pushes the value to all of them. Editor data and validation issues are merged
 * across providers. List operations and value-context creation throw NotSupportedException, so
 * this wrapper handles scalar properties only, and ValueChanged discards its subscribers.
 */
using TorveNor.Design.Properties.Internal;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class WrapperMultiPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithFocus, IPropertyGeneratorWithHeight, IMultiEditPropertyGenerator
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WrapperMultiPropertyGenerator"/> class.
		/// </summary>
		/// <param name="root">
		/// The root category generator this property will be added to.
		/// </param>
		/// <param name="property">
		/// The intersection of all properties shared between all contexts for a particular label and type.
		/// </param>
		internal WrapperMultiPropertyGenerator(IntersectionRootCategoryGenerator root, IntersectionPropertyInfo property)
		{
			if (root == null)
			{
				throw new ArgumentNullException("root");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			this.root = root;
			this.property = property;
		}
		internal IntersectionRootCategoryGenerator root;
		internal IntersectionPropertyInfo property;

		/// <summary>
		/// Returns null when the intersection holds no nodes. Focused and Height allow for that
		/// null; the other members dereference the result directly.
		/// </summary>
		ContextPropertyNode GetFirstPropertyNode()
		{
			return property.Properties.Values.FirstOrDefault();
		}

		public string DisplayLabel
		{
			get
			{
				var pn = GetFirstPropertyNode();
				return !string.IsNullOrWhiteSpace(pn.DisplayLabel) ? pn.DisplayLabel : pn.Name;
			}
		}

		public ContextPropertyNodeLabelPosition DisplayLabelPosition
		{
			get
			{
				return GetFirstPropertyNode().DisplayLabelPosition;
			}
		}

		public string EditorClassName
		{
			get
			{
				return GetFirstPropertyNode().EditorClassName;
			}
		}

		public string MvcViewName
		{
			get
			{
				return GetFirstPropertyNode().MvcEditorName;
			}
		}

		public IDictionary<string, object> EditorData
		{
			get
			{
				// Use all the editor configuration values for all nodes.
				var result = new Dictionary<string, object>();
				// Entries are merged in provider order, so a later provider wins on a shared key:
				// width 100 from the first and 200 from the second yields 200.
				foreach (var provider in root.Providers)
				{
					foreach (var kvp in provider.GetEditorConfigurationValue(property.Path))
					{
						result[kvp.Key] = kvp.Value;
					}
				}
				return result;
			}
		}

		public object Value
		{
			get
			{
				// Reads the same path from each provider in provider order.
				var values = root.Providers.Select(p => p.GetValue(property.Path)).ToArray();
				// Object.Equals compares boxed values by value and treats two nulls as equal. For
				// example, values 5, 5, 5 give 5, while 5 and 7 give null, which the editor shows
				// as a mixed value.
				if (values.Length <= 1 || values.Skip(1).All(o => Object.Equals(o, values[0])))
				{
					return values[0];
				}
				else
				{
					// Values are different. Return null.
					return null;
				}
			}
			// Every provider receives the same value, and no change notification is raised from
			// here.
			set
			{
				// When value is set by the user, set all the hidden provider's values too (this is the whole point).
				foreach (var provider in root.Providers)
				{
					provider.SetValue(property.Path, value);
				}
			}
		}

		public ValidationIssue[] ValidationIssues
		{
			get
			{
				// Add all the validation issues for all the providers.
				var issues = new List<ValidationIssue>();
				foreach (var provider in root.Providers)
				{
					// A null issue array counts as empty and null entries are skipped. An issue is
					// left out when one with the same Reason text is already collected, so the
					// first provider's wording is kept.
					issues.AddRange(
						(provider.GetInvalidReasons(property.Path) ?? new ValidationIssue[0])
							.Where(i => i != null && !issues.Any(vi => vi.Reason == i.Reason))
					);
				}
				return issues.ToArray();
			}
		}

		public IContextProvider CreateValueContext(IContextProvider parent)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Provider completion is left to the providers; CompleteAllSubContexts routes here, so it
		/// is also a no-op.
		/// </summary>
		public void CompleteValueContext(EditCompleteType completeType)
		{
			// Do nothing.  Providers will be completed on their own when generator is complete.
		}

		public bool IsList
		{
			get
			{
				return false;
			}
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

		/// <summary>
		/// The empty accessors drop subscribers, so this event is never raised.
		/// </summary>
		event PropertyGeneratorEventHandler IPropertyGenerator.ValueChanged
		{ 
			add { } 
			remove { } 
		}

		public ICategoryGenerator Parent
		{
			get;
			set;
		}

		public int SortKey
		{
			get
			{
				// The node indexes are averaged and then truncated toward zero. For example,
				// indexes 2 and 5 average 3.5, giving a SortKey of 3.
				return (int)property.Properties.Values.Average(p => p.Index);
			}
		}

		public string Label
		{
			get
			{
				return GetFirstPropertyNode().Name;
			}
		}

		public bool IsVisible
		{
			get
			{
				return true;
			}
		}

		public void CompleteAllSubContexts(EditCompleteType completeType)
		{
			CompleteValueContext(completeType);
		}

		#region IGenerator stuff

		public void Submit() { }

		public bool SupportsMultiEdit
		{
			get
			{
				// True only when every node allows multi-edit. All also returns true for an empty
				// set.
				return property.Properties.Values.All(p => p.SupportsMultiEdit);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	
		public bool Focused => GetFirstPropertyNode()?.SetFocus == true;
		public double? Height => GetFirstPropertyNode()?.Height;
	}
}

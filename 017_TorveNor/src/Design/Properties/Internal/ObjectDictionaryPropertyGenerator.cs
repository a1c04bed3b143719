/*
 * Exposes each entry of a string-keyed object dictionary as an editable property.
 * ObjectDictionaryPropertyGenerator reads and writes one key of the shared dictionary and picks an
 * editor from the value's runtime type. Its list operations write the changed list or a rebuilt
 * array back through the Value setter, which raises ValueChanged. Nested values are edited through
 * child context providers, either reflection-based or dynamic-object, that are created on demand.
 * When a child's edit completes, its target is written back and the child is dropped.
 * ObjectDictionaryRootGenerator places all keys, in sorted order, inside a "Values" category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class ObjectDictionaryPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
	{
		/// <summary>
		/// This is the caller's dictionary, so every write lands in it directly.
		/// </summary>
		IDictionary<String, object> values;
		/// <summary>
		/// Open item contexts are keyed by list index and must be remapped whenever items shift.
		/// </summary>
		Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
		IContextProvider childValueContext;
		int sortKey;
		String key;
		Type type;
		PropertyEditorAttribute propertyEditorAttribute;

		public ObjectDictionaryPropertyGenerator(IDictionary<String, object> values, String key, int sortKey)
		{
			if (values == null) { throw new ArgumentNullException("values"); }
			if (key == null || !values.ContainsKey(key)) { throw new ArgumentException("Specified key not found.", "values"); }

			this.values = values;
			this.sortKey = sortKey;
			this.key = key;

			// The type is fixed at construction, and a null value counts as a string. A later
			// value of another type keeps this editor.
			this.type = values[key] != null ? values[key].GetType() : typeof (string);
			this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(this.type);
		}

		public String DisplayLabel
		{
			get 
			{
				// The key is split at camel-case boundaries and capitalized for display.
				return StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(key, false));
			}
		}

		public ContextPropertyNodeLabelPosition DisplayLabelPosition { get { return ContextPropertyNodeLabelPosition.Unspecified; } }

		public String EditorClassName
		{
			get 
			{ 
				if (this.propertyEditorAttribute == null)
					return String.Empty;
				return this.propertyEditorAttribute.ClassName; 
			}
		}

		public String MvcViewName
		{
			get 
			{
				if (this.propertyEditorAttribute == null)
					return String.Empty;

				return this.propertyEditorAttribute.MvcViewName;
			}
		}

		public IDictionary<string, object> EditorData { get { return null; } }

		public object Value
		{
			get
			{
				return this.values[this.key];
			}
			set
			{
				// Every assignment raises ValueChanged, including the write-backs done by the list
				// operations.
				this.values[this.key] = value;

				this.OnPropertyGeneratorValueChanged();
			}
		}

		public ValidationIssue[] ValidationIssues { get { return new ValidationIssue[0]; } }

		/// <summary>
		/// List handling depends only on the editor chosen for the type.
		/// </summary>
		public bool IsList { get { return (this.propertyEditorAttribute is ArrayTypeEditorAttribute); } }

		public object GetListValue(int index) 
		{
			var list = CheckListProperty();
			return list[index];
		}

		public void SetListValue(int index, object value)
		{
			var list = CheckListProperty();
			list[index] = value;
			// The list was changed in place. Assigning it again raises ValueChanged.
			Value = list;
		}

		public int AddListValue(String itemType)
		{
			var list = CheckListProperty();
			// Appending is an insert at position Count.
			return this.InsertListValue(list.Count, itemType);
		}

		public int InsertListValue(int index, String itemType)
		{
			var list = CheckListProperty();
			Type elementType = ArrayUtilities.GetListElementType(list.GetType());

			// The new element is created with the element type's parameterless constructor.
			object newValue = Activator.CreateInstance(elementType);
			if (list.GetType().IsArray)
			{
				// Arrays cannot grow, so the items are copied and InsertItem builds the longer
				// array that replaces the value.
				Array arr = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
				list.CopyTo(arr, 0);
				Array newArray = arr.InsertItem(index, newValue);
				// Inserting at 2 moves the contexts at 2 and 3 to 3 and 4, while those at 0 and 1
				// stay.
				this.RemapListContexts(k => k < index ? k : k + 1);
				this.Value = newArray;

				return index;
			}

			list.Insert(index, newValue);
			this.RemapListContexts(k => k < index ? k : k + 1);
			this.Value = list;

			return index;
		}

		private object CreateNewValue()
		{
			// For a list, this returns an array of the element type with the list's current
			// length. Otherwise it returns an empty string or a default instance.
			if (IsList)
			{
				IList list = CheckListProperty();
				Type elementType = ArrayUtilities.GetListElementType(list.GetType());

				return Array.CreateInstance(elementType, list.Count);
			}

			return this.type == typeof(string) ? string.Empty : Activator.CreateInstance(this.type);
		}

		private void RemapListContexts(Func<int, int> map)
		{
			var remapped = new Dictionary<int, IContextProvider>();
			foreach (var kvp in this.childListContexts)
			{
				int newIndex = map(kvp.Key);
				// A negative mapped index drops that context.
				if (newIndex >= 0)
					remapped[newIndex] = kvp.Value;
			}
			this.childListContexts = remapped;
		}

		public void RemoveListValue(int index)
		{
			var list = CheckListProperty();
			Type elementType = ArrayUtilities.GetListElementType(list.GetType());

			if (list.GetType().IsArray)
			{
				// The new array is one shorter. Items before the index are copied as they are, and
				// later items shift down, so [a,b,c] with index 1 becomes [a,c].
				var arr = Array.CreateInstance(elementType, list.Count - 1);
				for (int j = 0; j < index; j++) { arr.SetValue(list[j], j); }

				for (int j = index; j < arr.Length; j++) { arr.SetValue(list[j + 1], j); }

				// The removed item's context is dropped, and later contexts move down by one.
				this.RemapListContexts(k => k < index ? k : (k == index ? -1 : k - 1));
				this.Value = arr;
			}
			else
			{
				list.RemoveAt(index);
				this.RemapListContexts(k => k < index ? k : (k == index ? -1 : k - 1));
				this.Value = list;
			}
		}

		public int MoveListItemUp(int index)
		{
			var list = CheckListProperty();
			// The first item cannot move up, so -1 is returned. Otherwise the item's new index is
			// returned.
			if (index <= 0) { return -1; }

			var temp = list[index];
			list[index] = list[index - 1];
			list[index - 1] = temp;
			// The two swapped positions exchange their open contexts.
			this.RemapListContexts(k => k == index ? index - 1 : (k == index - 1 ? index : k));
			this.Value = list;

			return index - 1;
		}

		public int MoveListItemDown(int index)
		{
			var list = CheckListProperty();
			// The last item cannot move down, so -1 is returned.
			if (index >= list.Count - 1) { return -1; }

			var temp = list[index];
			list[index] = list[index + 1];
			list[index + 1] = temp;
			this.RemapListContexts(k => k == index ? index + 1 : (k == index + 1 ? index : k));
			this.Value = list;

			return index + 1;
		}

		public IContextProvider CreateListItemContext(IContextProvider parent, int index)
		{
			// An open context for the same index is reused.
			if (this.childListContexts.ContainsKey(index)) { return this.childListContexts[index]; }

			var value = this.GetListValue(index);
			if (value == null) { throw new InvalidOperationException("Cannot create context with null value."); }

			if (value is DynamicObject)
			{
				var context = new DynamicObjectContextProvider((DynamicObject)value);
				context.AfterEditComplete += OnChildProviderEditCompleted;

				// The parent owns the context until its edit completes, and
				// OnChildProviderEditCompleted removes it from the parent again.
				parent.AddOwnedContext(context);
				context.Parent = parent;

				this.childListContexts[index] = context;
				return context;
			}

			var reflectionContext = new ReflectionContextProvider(value);
			reflectionContext.AfterEditComplete += OnChildProviderEditCompleted;

			parent.AddOwnedContext(reflectionContext);
			reflectionContext.Parent = parent;

			this.childListContexts[index] = reflectionContext;
			return reflectionContext;
		}

		public void CompleteListItemContext(int index, EditCompleteType completeType)
		{
			if (this.childListContexts.ContainsKey(index)) { this.childListContexts[index].EditComplete(completeType); }
		}

		private IList CheckListProperty()
		{
			if (!IsList) { throw new InvalidOperationException("Current property is not a list."); }
			var list = this.Value as IList;
			if (list == null)
			{
				// A null list is replaced with a new instance of the declared type, and this
				// assignment raises ValueChanged.
				this.Value = Activator.CreateInstance(this.type);
				list = this.Value as IList;
			}
			if (list == null) { throw new InvalidOperationException("Property is not a list."); }
			return list;
		}

		public void CompleteAllSubContexts(EditCompleteType completeType)
		{
			this.CompleteValueContext(completeType);
			// The keys are copied first, because completing an item can remove it from
			// childListContexts during the loop.
			foreach (int key in this.childListContexts.Keys.ToArray()) { this.CompleteListItemContext(key, completeType); }
		}

		public void Submit()
		{
			if (childValueContext != null)
			{
				childValueContext.Submit();
			}

			foreach (IContextProvider provider in childListContexts.Values)
			{
				if (provider != null)
				{
					provider.Submit();
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyGeneratorEventHandler ValueChanged;

		private void OnPropertyChanged(String propertyName)
		{
			if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
		}

		private void OnPropertyGeneratorValueChanged()
		{
			if (this.ValueChanged != null) { this.ValueChanged(this, new PropertyGeneratorEventArgs(this)); }
		}

		public IContextProvider CreateValueContext(IContextProvider parent)
		{
			if (this.childValueContext != null) return this.childValueContext;

			// A null value is replaced by CreateNewValue before a context is built around it.
			if (this.Value == null) { this.Value = CreateNewValue(); }
			if (this.Value == null) { throw new InvalidOperationException("Cannot create context with null value."); }

			if (this.Value is DynamicObject) { this.childValueContext = new DynamicObjectContextProvider((DynamicObject)this.Value); }
			else { this.childValueContext = new ReflectionContextProvider(this.Value); }
			this.childValueContext.AfterEditComplete += OnChildProviderEditCompleted;

			parent.AddOwnedContext(this.childValueContext);
			this.childValueContext.Parent = parent;

			return this.childValueContext;
		}

		private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			if (sender == null) { return; }
			// The handler detaches itself, so each child context is written back only once.
			sender.AfterEditComplete -= OnChildProviderEditCompleted;

			if (object.ReferenceEquals(sender, this.childValueContext))
			{
				// The edited target object becomes the new value of the dictionary entry.
				this.Value = this.GetValueFromContext(this.childValueContext);
				this.OnPropertyGeneratorValueChanged();

				if (this.childValueContext.Parent != null) { this.childValueContext.Parent.RemoveOwnedContext(this.childValueContext); }

				this.childValueContext = null;
			}
			else if (this.childListContexts.ContainsValue(sender))
			{
				// The index is found by searching for the completed context among the open list
				// contexts.
				var pair = this.childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
				if (object.ReferenceEquals(pair.Value, sender))
				{
					// The target is written into its list slot through SetListValue, which also
					// reassigns Value.
					this.SetListValue(pair.Key, GetValueFromContext(pair.Value));

					if (this.childListContexts[pair.Key]?.Parent != null) { this.childListContexts[pair.Key].Parent.RemoveOwnedContext(this.childListContexts[pair.Key]); }

					this.childListContexts.Remove(pair.Key);
				}
			}
		}

		private Object GetValueFromContext(IContextProvider provider)
		{
			// Only these two provider types, which this class creates, can be read back. Any other
			// type throws.
			if (provider is ReflectionContextProvider) { return ((ReflectionContextProvider)provider).Target; }
			else if (provider is DynamicObjectContextProvider) { return ((DynamicObjectContextProvider)provider).Target; }
			else { throw new InvalidOperationException("Unknown context provider type."); }
		}

		public void CompleteValueContext(EditCompleteType completeType)
		{
			if (this.childValueContext == null) { return; }
			this.childValueContext.EditComplete(completeType);
		}

		public ICategoryGenerator Parent { get; set; }
		public int SortKey { get { return this.sortKey; } }
		public String Label { get { return this.key; } }
		public Boolean IsVisible { get { return true; } }

		/// <summary>
		/// Null when no editor attribute was found or the attribute sets no height.
		/// </summary>
		public double? Height { get { return this.propertyEditorAttribute?.Height; } }
    }

	/// <summary>
	/// Root category for a dictionary, holding one "Values" category that contains a property for
	/// each key.
	/// </summary>
	internal sealed class ObjectDictionaryRootGenerator : GenericCategoryGenerator
	{
		public ObjectDictionaryRootGenerator(IDictionary<String, object> values)
            : base(String.Empty)
		{
			if (values == null) { throw new ArgumentNullException("values"); }

			// Note that there's a level of nesting here so that the properties appear in their own group - we don't
			// want anything to appear in the "blank" category.
			this.AddGenerator(new ObjectDictionaryRootGenerator(values, true));
		}

		private ObjectDictionaryRootGenerator(IDictionary<String, object> values, bool isSecondLevel) : base("Values")
		{
			// The flag only separates this constructor from the public one, and it must be true.
			if (!isSecondLevel) { throw new ArgumentException("Invalid value for this parameter.", "isSecondLevel"); }
			if (values == null) { throw new ArgumentNullException("values"); }

			int counter = 0;
			// Keys are sorted with the default string ordering, and the sort keys count up from 0
			// in that order.
			foreach (String key in values.Keys.OrderBy(x => x)) { this.AddGenerator(new ObjectDictionaryPropertyGenerator(values, key, counter++)); }
		}
	}
}

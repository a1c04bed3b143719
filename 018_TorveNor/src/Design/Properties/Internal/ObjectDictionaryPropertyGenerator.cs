/*
 * Exposes one entry of a shared string-keyed dictionary as an editable property, choosing its
 * editor from the entry's runtime type at construction. Reads and writes go straight to the
 * dictionary, and each write raises ValueChanged. List entries are edited through index operations
 * that either rebuild arrays or change lists in place. Per-item context providers are cached by
 * index and remapped as items shift. When a child context finishes editing, its target object is
 * written back into the dictionary or list and the cached context is dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Runtime;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class ObjectDictionaryPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
	{
		#region Initialization
		public ObjectDictionaryPropertyGenerator(IDictionary<string, object> values, string key, int sortKey)
		{
			if (values == null)
				throw new ArgumentNullException("values");
			// The key must already be present in values, otherwise ArgumentException is thrown.
			if (key == null || !values.ContainsKey(key))
				throw new ArgumentException("Specified key not found.", "values");

			this.values = values;
			this.sortKey = sortKey;
			this.key = key;

			// The type is fixed here from the entry's value at construction; a null entry is
			// treated as string, and later writes of other types change neither it nor the chosen
			// editor.
			this.type = (values[this.key] != null) ? values[this.key].GetType() : typeof(string);
			this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(this.type);
		}
		#endregion
		#region IPropertyGenerator Members
		public string DisplayLabel
		{
			get 
			{
				// The shown text is built from the raw key by the StringUtils helpers, while Label
				// returns the key unchanged.
				return StringUtils.CapitalizeString(StringUtils.SplitCamelCaseString(key, false));
			}
		}

		public ContextPropertyNodeLabelPosition DisplayLabelPosition 
		{
			get 
			{ 
				return ContextPropertyNodeLabelPosition.Unspecified;
			}
		}
		            
		public string EditorClassName
		{
			get
			{
				if (this.propertyEditorAttribute == null)
					return String.Empty;
				else 
					return this.propertyEditorAttribute.ClassName;
			}
		}

        public String MvcViewName
        {
            get
            {
                if (this.propertyEditorAttribute == null)
                    return String.Empty;
                else
                    return this.propertyEditorAttribute.MvcViewName;
            }
        }

		public IDictionary<string, object> EditorData
		{
			get { return null; }
		}
		
		public object Value
		{
			get
			{
				return this.values[this.key];
			}
			set
			{
				// Writes into the caller's dictionary, so every holder of that dictionary sees the
				// change; ValueChanged fires on every set, including sets that store the same list
				// instance back after an in-place edit.
				this.values[this.key] = value;
				this.OnPropertyGeneratorValueChanged();
			}
		}

		public ValidationIssue[] ValidationIssues
		{
			get
			{
				return new ValidationIssue[0];
			}
		}

		public bool IsList
		{
			get
			{
				// List handling depends only on the registered editor: the property is a list when
				// its editor attribute is an ArrayTypeEditorAttribute, whatever the current value
				// is.
				return (this.propertyEditorAttribute is ArrayTypeEditorAttribute); 
			}
		}

		public object GetListValue(int index)
		{
			var list = this.CheckListProperty();
		    return list[index];
		}

		public void SetListValue(int index, object value)
		{
            var list = this.CheckListProperty();
            list[index] = value;
            // Reassigning the same list pushes it back into the dictionary and raises
            // ValueChanged, so in-place item edits are still reported.
            this.Value = list;
		}

		public int AddListValue(string itemType)
		{
            var list = this.CheckListProperty();
            return this.InsertListValue(list.Count, itemType);
		}

		public int InsertListValue(int index, string itemType)
		{
			IList list = this.CheckListProperty();
			Type elementType = ArrayUtilities.GetListElementType(list.GetType());
            
			// The new item is created from the list's element type; itemType is not used here.
			object value = Activator.CreateInstance(elementType);

			// Arrays have a fixed length, so they are copied into a fresh array with the item
			// inserted, and that new array replaces the entry; other lists are changed in place.
			if (list.GetType().IsArray)
			{
				Array arrayList = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
				list.CopyTo(arrayList,0);
				Array newArray = ArrayUtilities.InsertItem(arrayList, index, value);
				// Cached item contexts at or after the insert point shift up by one so each stays
				// with its item; for example, keys 0,1,2 with index 1 become 0,2,3.
				this.RemapListContexts(k => k < index ? k : k + 1);
				this.Value = newArray;
				return index;	//the index of the new item in the collection.
			}
			else
			{
				list.Insert(index, value);
				this.RemapListContexts(k => k < index ? k : k + 1);
				this.Value = list;
				return index;	//the index of the new item in the collection.
			}
		}

		private object CreateNewValue()
		{
			if (this.IsList)
			{
				var list = this.CheckListProperty();
				Type elementType = ArrayUtilities.GetListElementType(list.GetType());

				// For a list property the new value is an array of the same length as the
				// current list.
				return Array.CreateInstance(elementType, list.Count);
			}
			else
			{
				// Strings get an empty string because they lack a parameterless constructor; any
				// other type must be a value type or have one for Activator.CreateInstance to
				// succeed.
				return this.type == typeof(string) ? string.Empty : Activator.CreateInstance(this.type);
			}
		}

		private void RemapListContexts(Func<int, int> map)
		{
			// Builds a new dictionary rather than editing in place; a mapped index below zero
			// drops that context, which is how removals discard the removed item's context.
			var remapped = new Dictionary<int, IContextProvider>();
			foreach (var kvp in this.childListContexts)
			{
				int newIndex = map(kvp.Key);
				if (newIndex >= 0)
					remapped[newIndex] = kvp.Value;
			}
			this.childListContexts = remapped;
		}

		public void RemoveListValue(int index)
		{
			IList list = this.CheckListProperty();
			Type elementType = ArrayUtilities.GetListElementType(list.GetType());
            
			if (list.GetType().IsArray)
			{
				// The new array is one shorter: items before index are copied unchanged and items
				// after it move down one, so Count 3 with index 1 gives list[0], list[2].
				Array newArray = Array.CreateInstance(elementType, list.Count - 1);

				for (int i = 0; i < index; i++)
					newArray.SetValue(list[i], i);

				for (int i = index; i < newArray.Length; i++)
					newArray.SetValue(list[i + 1], i);

				// The removed item's context maps to -1 and is dropped, and later contexts shift
				// down; keys 0,1,2 with index 1 become 0,1, where the new 1 is the context of
				// former item 2.
				this.RemapListContexts(k => k < index ? k : (k == index ? -1 : k - 1));
				this.Value = newArray;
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
			IList list = this.CheckListProperty();
			// Returns -1 instead of throwing when the item is already first, so callers can tell
			// that nothing moved.
			if (index <= 0)
				return -1; //we are at the top already

			object value = list[index];
			list[index] = list[index - 1];
			list[index - 1] = value;

			// The two swapped items' contexts trade keys so each cached context keeps following
			// its own object.
			this.RemapListContexts(k => k == index ? index - 1 : (k == index - 1 ? index : k));
			this.Value = list; //save the list
			return index - 1; //it's moved up so the index needs to be the new index
		}

		public int MoveListItemDown(int index)
		{
			IList list = this.CheckListProperty();
			// Returns -1 when the item is already last, which includes an empty list, where Count
			// - 1 is -1.
			if (index >= list.Count - 1)
				return -1; //we are at the bottom already

			object value = list[index];
			list[index] = list[index + 1];
			list[index + 1] = value;

			this.RemapListContexts(k => k == index ? index + 1 : (k == index + 1 ? index : k));
			this.Value = list; //save the list
			return index + 1; //it's moved down so the index needs to be the new index
		}
					
		public IContextProvider CreateListItemContext(IContextProvider parent, int index)
		{
			// One context per index is reused until its edit completes; the completion handler
			// then removes it, so the next call builds a fresh one from the current item.
			if (this.childListContexts.ContainsKey(index))
				return this.childListContexts[index];

			
			object value = this.GetListValue(index);
			if (value == null)
				throw new InvalidOperationException("Cannot create context with null value.");
				
			DynamicObject dynamicObject = value as DynamicObject;
			if (dynamicObject != null)
				{
					DynamicObjectContextProvider key = new DynamicObjectContextProvider(dynamicObject);
					key.AfterEditComplete += new ContextProviderEditCompleteEventHandler(this.OnChildProviderEditCompleted);
					this.childListContexts[index] = key;
					return key;
				}
			else
				{
					ReflectionContextProvider key = new ReflectionContextProvider(value);
					key.AfterEditComplete += new ContextProviderEditCompleteEventHandler(this.OnChildProviderEditCompleted);
					this.childListContexts[index] = key;
					return key;
				}
		}

		public void CompleteListItemContext(int index, EditCompleteType completeType)
		{
			if (this.childListContexts.ContainsKey(index))
				this.childListContexts[index].EditComplete(completeType);
		}


		private IList CheckListProperty()
		{
			if (!this.IsList)
				throw new InvalidOperationException("Current property is not a list.");
				
			// A null value, or any value that is not an IList, is replaced by a new instance of
			// the type fixed at construction, and that assignment also raises ValueChanged.
			IList list = this.Value as IList;
			if (list == null)
			{
				//create a new value because it's empty or it is null
				this.Value = Activator.CreateInstance(this.type);
                list = this.Value as IList;
			}
				
			// Still null here means the constructed type itself does not implement IList.
			if (list == null)
				throw new InvalidOperationException("Property is not a list.");
				
			return list;
		}
        #endregion

		public void CompleteAllSubContexts(EditCompleteType completeType)
		{
			this.CompleteValueContext(completeType);
			// Keys are copied first because completing a context can run
			// OnChildProviderEditCompleted, which removes entries from childListContexts and would
			// break enumeration of the live dictionary.
			foreach (int index in this.childListContexts.Keys.ToArray())
				this.CompleteListItemContext(index, completeType);
		}

		public void Submit()
		{
			// Submit forwards to every open child context but leaves them cached; only edit
			// completion writes results back and drops them.
			if (this.childValueContext != null)
				this.childValueContext.Submit();

			foreach (IContextProvider context in this.childListContexts.Values)
			{
				if (context != null)
					context.Submit();
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public event PropertyGeneratorEventHandler ValueChanged;		

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnPropertyGeneratorValueChanged()
		{
			if (this.ValueChanged != null)
				this.ValueChanged(this, new PropertyGeneratorEventArgs(this));
		}


		#region Structured Value Handling
		public IContextProvider CreateValueContext(IContextProvider parent)
		{
			if (this.childValueContext != null)
				return this.childValueContext;
				
			// A missing value is created and stored in the dictionary before a provider is built,
			// so the provider wraps the object that is later written back.
			if (this.Value == null)
				this.Value = this.CreateNewValue();
				
			if (Value == null)
				throw new InvalidOperationException("Cannot create context with null value.");
				
			DynamicObject dynamicObject = this.Value as DynamicObject;
			if (dynamicObject != null)
				this.childValueContext = new DynamicObjectContextProvider(dynamicObject);
			else
				this.childValueContext = new ReflectionContextProvider(this.Value);
				
			this.childValueContext.AfterEditComplete += new ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);
				
			return this.childValueContext;
		}

		private void OnChildProviderEditCompleted (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			if (sender == null)
				return;
				
			// Unsubscribing first keeps a finished provider from reporting into this generator
			// again after its result has been taken.
			sender.AfterEditComplete -= new ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);
				
			if (sender == this.childValueContext)
			{
				// The wrapped target is written back through the Value setter, ValueChanged is
				// raised once more, and the cache is cleared so the next CreateValueContext starts
				// fresh.
				this.Value = this.GetValueFromContext(this.childValueContext);
				this.OnPropertyGeneratorValueChanged();
				this.childValueContext = null;
			}
			else if (this.childListContexts.ContainsValue(sender))
			{
				// The index is found by searching for the sender, because contexts are keyed by
				// their remapped index rather than carrying it themselves.
				var kvp = childListContexts.FirstOrDefault(kvp1 => kvp1.Value == sender);
				if (kvp.Value == sender)
				{
					// SetListValue stores the edited object at that index and saves the list; the
					// cache entry is removed only afterwards.
					this.SetListValue(kvp.Key, this.GetValueFromContext(kvp.Value));
					this.childListContexts.Remove(kvp.Key);
				}
			}
		}
		
		/// <summary>
		/// Only the two provider types created by this class are understood; any other provider
		/// throws InvalidOperationException.
		/// </summary>
		private object GetValueFromContext(IContextProvider provider)
		{
			ReflectionContextProvider rcp = provider as ReflectionContextProvider;
			if (rcp != null)
				return rcp.Target;
				
			DynamicObjectContextProvider dop = provider as DynamicObjectContextProvider;
			if (dop != null)
				return dop.Target;
				
			throw new InvalidOperationException("Unknown context provider type.");
		}

		public void CompleteValueContext(EditCompleteType completeType)
		{
			if (this.childValueContext == null)
				return;
				
			this.childValueContext.EditComplete(completeType);
		}
        #endregion

        public ICategoryGenerator Parent
        {
            get;
            set;
        }

        public int SortKey
        {
            get { return this.sortKey; }
        }
        public string Label
        {
            get { return this.key; }
        }
        public bool IsVisible
        {
            get { return true; }
        }
        public double? Height
        {
            get 
            {
                // Null when no editor is registered for the type, otherwise the editor attribute's
                // own height.
                if (this.propertyEditorAttribute == null)
                    return null;
                else
                    return this.propertyEditorAttribute.Height;
            }
        }

        /// <summary>
        /// Caches for the whole-value context and for list item contexts keyed by index; both are
        /// filled lazily and emptied entry by entry in OnChildProviderEditCompleted.
        /// </summary>
        private IContextProvider childValueContext = null;
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();

        /// <summary>
        /// This is the caller's dictionary reference itself, and all reads and writes go through
        /// it.
        /// </summary>
        private IDictionary<string, object> values;
        private int sortKey;
        private string key;
        private Type type;
        private PropertyEditorAttribute propertyEditorAttribute;
    }
}

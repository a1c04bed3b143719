using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
	/// <summary>
	/// Represents a IPropertyGenerator which is based on a key-value pair in a dictionary.
	/// </summary>
	internal sealed class ObjectDictionaryPropertyGenerator : IPropertyGenerator, IGenerator, System.ComponentModel.INotifyPropertyChanged, IPropertyGeneratorWithHeight
	{
		private System.Collections.Generic.IDictionary<string, object> values;
		private int sortKey;
		private string key;
		private System.Type type;
		private PropertyEditorAttribute propertyEditorAttribute;
		private TorveNor.Utilities.IContextProvider childValueContext = null;
		private System.Collections.Generic.Dictionary<int, TorveNor.Utilities.IContextProvider> childListContexts = new System.Collections.Generic.Dictionary<int, TorveNor.Utilities.IContextProvider>();

		/// <summary>
		/// Creates a new instance of the ObjectDictionaryPropertyGenerator class with the
		/// specified values.
		/// </summary>
		/// <param name="values">The dictionary containing all data keys.</param>
		/// <param name="key">The key which this property generator accesses in the dictionary.</param>
		/// <param name="sortKey">The sort key.</param>
		public ObjectDictionaryPropertyGenerator(System.Collections.Generic.IDictionary<string, object> values, string key, int sortKey)
		{
			if (values == null)
				throw new System.ArgumentNullException("values");

			// A null key is rejected here as well, because the dictionary lookup would throw a
			// less specific exception for it.
			if (key == null || !values.ContainsKey(key))
				throw new System.ArgumentException("Specified key not found.", "values");

			this.values = values;
			this.sortKey = sortKey;
			this.key = key;
			// A null value gives no runtime type, so such a property is edited as a string. The
			// type is fixed here and does not follow later changes to the stored value.
			this.type = values[key] != null ? values[key].GetType() : typeof(string);
			// The editor is chosen once from the type found at construction, so IsList,
			// EditorClassName and Height keep reflecting that type even if Value is later
			// replaced.
			this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(this.type);
		}

		#region Property IPropertyGenerator.DisplayLabel

		/// <summary>
		/// Gets the display label for the property to be shown in the property grid.
		/// </summary>
		public string DisplayLabel
		{
			get
			{
				// The key is split at camel-case boundaries and then capitalised to build the
				// label shown to the user.
				return TorveNor.StringUtils.CapitalizeString(TorveNor.StringUtils.SplitCamelCaseString(key, false));
			}
		}

		#endregion

		#region Property IPropertyGenerator.DisplayLabelPosition

		/// <summary>
		/// Gets the desired position on the label the property to be shown in the property grid.
		/// </summary>
		public ContextPropertyNodeLabelPosition DisplayLabelPosition
		{
			get
			{
				return ContextPropertyNodeLabelPosition.Unspecified;
			}
		}

		#endregion

		#region Property IPropertyGenerator.EditorClassName

		/// <summary>
		/// Gets the class name of the editor used to present this property to the user.
		/// </summary>
		public string EditorClassName
		{
			get
			{
				if (this.propertyEditorAttribute == null)
					return string.Empty;

				return this.propertyEditorAttribute.ClassName;
			}
		}

		#endregion

		#region Property IPropertyGenerator.MvcViewName

		/// <summary>
		/// Gets the name of the MVC view used to present this property to the user.
		/// </summary>
		public System.String MvcViewName
		{
			get
			{
				if (this.propertyEditorAttribute == null)
					return string.Empty;

				return this.propertyEditorAttribute.MvcViewName;
			}
		}

		#endregion

		#region Property IPropertyGenerator.EditorData

		/// <summary>
		/// Gets any changes to the data to be applied to the data context.
		/// </summary>
		public System.Collections.Generic.IDictionary<string, object> EditorData
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Property IPropertyGenerator.Value

		/// <summary>
		/// Gets/sets the value stored in the dictionary for this property's key.
		/// </summary>
		public System.Object Value
		{
			get
			{
				return this.values[key];
			}
			set
			{
				// Every write goes straight into the shared dictionary and then raises
				// ValueChanged. The list operations below rely on this and reassign the list after
				// changing it in place, so that listeners are notified.
				this.values[key] = value;
				OnPropertyGeneratorValueChanged();
			}
		}

		#endregion

		#region Property IPropertyGenerator.ValidationIssues

		/// <summary>
		/// Gets any validation issues associated to the property. <b>Note: Null Not Allowed.</b>
		/// </summary>
		public TorveNor.Utilities.ValidationIssue[] ValidationIssues
		{
			get
			{
				return new TorveNor.Utilities.ValidationIssue[0];
			}
		}

		#endregion

		#region Property IPropertyGenerator.IsList

		/// <summary>
		/// Gets whether this IPropertyGenerator is for a list or not.
		/// </summary>
		public bool IsList
		{
			get
			{
				return this.propertyEditorAttribute is ArrayTypeEditorAttribute;
			}
		}

		#endregion

		#region Method IPropertyGenerator.GetListValue

		/// <summary>
		/// Gets the value at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The value.</returns>
		public object GetListValue(int index)
		{
			System.Collections.IList list = this.CheckListProperty();
			return list[index];
		}

		#endregion

		#region Method IPropertyGenerator.SetListValue

		/// <summary>
		/// Sets the value at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="value">The new value.</param>
		public void SetListValue(int index, object value)
		{
			System.Collections.IList list = this.CheckListProperty();
			list[index] = value;
			// The list is assigned back even though it was changed in place, only so that
			// ValueChanged is raised.
			this.Value = list;
		}

		#endregion

		#region Method IPropertyGenerator.AddListValue

		/// <summary>
		/// Adds a new value to the end of the current list with the given type, and returns
		/// the index of the added item.
		/// </summary>
		/// <param name="itemType">The item type to add to the list.</param>
		/// <returns>The index of the item added to the list.</returns>
		public int AddListValue(string itemType)
		{
			System.Collections.IList list = this.CheckListProperty();
			// Appending is an insert at position Count, so index Count is a valid argument to
			// InsertListValue.
			return ((IPropertyGenerator)this).InsertListValue(list.Count, itemType);
		}

		#endregion

		#region Method IPropertyGenerator.InsertListValue

		/// <summary>
		/// Adds a new value to the given list with the given type, and returns the index of the
		/// added item.
		/// </summary>
		/// <param name="index">The index to insert the list into.</param>
		/// <param name="itemType">The item type to add to the list.</param>
		/// <returns>The index of the item added to the list.</returns>
		public int InsertListValue(int index, string itemType)
		{
			System.Collections.IList list = this.CheckListProperty();
			// When the element type cannot be found, the property's own type is used for the new
			// item instead.
			System.Type itemTypeToUse = TorveNor.Utilities.ArrayUtilities.GetListElementType(list.GetType());
			// Activator.CreateInstance needs a parameterless constructor, and for value types it
			// yields the default value. A type without such a constructor makes the add fail.
			object newItem = System.Activator.CreateInstance(itemTypeToUse ?? this.type);
			// Arrays have a fixed size and cannot take Insert, so a copy one element longer is
			// built and replaces the stored value.
			if (list.GetType().IsArray)
			{
				System.Array tempArray = System.Array.CreateInstance(list.GetType().GetElementType(), list.Count);
				list.CopyTo(tempArray, 0);
				System.Array newArray = TorveNor.Utilities.ArrayUtilities.InsertItem(tempArray, index, newItem);
				this.RemapListContexts(k => k < index ? k : k + 1);
				this.Value = newArray;
				return index;
			}
			else
			{
				list.Insert(index, newItem);
				this.RemapListContexts(k => k < index ? k : k + 1);
				this.Value = list;
				return index;
			}
		}

		#endregion

		private object CreateNewValue()
		{
			if (((IPropertyGenerator)this).IsList)
			{
				System.Collections.IList list = this.CheckListProperty();
				System.Type itemType = TorveNor.Utilities.ArrayUtilities.GetListElementType(list.GetType());

				// The new array has the same length as the current list.
				return System.Array.CreateInstance(itemType, list.Count);
			}
			else
			{
				return this.type == typeof(string) ? string.Empty : System.Activator.CreateInstance(this.type);
			}
		}

		private void RemapListContexts(System.Func<int, int> map)
		{
			var remapped = new System.Collections.Generic.Dictionary<int, TorveNor.Utilities.IContextProvider>();
			foreach (var kvp in this.childListContexts)
			{
				int newIndex = map(kvp.Key);
				if (newIndex >= 0)
					remapped[newIndex] = kvp.Value;
			}
			this.childListContexts = remapped;
		}

		#region Method IPropertyGenerator.RemoveListValue

		/// <summary>
		/// Removes the list item with the given index.
		/// </summary>
		/// <param name="index">The index of the item to remove.</param>
		public void RemoveListValue(int index)
		{
			System.Collections.IList list = CheckListProperty();
			System.Type itemType = TorveNor.Utilities.ArrayUtilities.GetListElementType(list.GetType());
			// An array cannot shrink, so the remaining elements are copied into a new array one
			// element shorter. For example, removing index 1 from [a,b,c] gives [a,c]: the first
			// loop copies a, and the second copies c from position 2 down to 1.
			if (list.GetType().IsArray)
			{
				System.Array newArray = System.Array.CreateInstance(itemType, list.Count - 1);
				for (int i = 0; i < index; i++)
					newArray.SetValue(list[i], i);
				for (int i = index; i < newArray.Length; i++)
					newArray.SetValue(list[i + 1], i);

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

		#endregion

		#region Method IPropertyGenerator.MoveListItemUp

		/// <summary>
		/// Moves the list item with the given index up. If moving is allowed, the new index of the
		/// item is returned.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The new index of the item, or -1 for no movement possible.</returns>
		public int MoveListItemUp(int index)
		{
			System.Collections.IList list = this.CheckListProperty();
			// The first item cannot move up, so index 0 returns -1 and leaves the list as it is.
			if (index <= 0)
				return -1;

			object temp = list[index];
			list[index] = list[index - 1];
			list[index - 1] = temp;
			this.RemapListContexts(k => k == index ? index - 1 : (k == index - 1 ? index : k));
			this.Value = list;

			return index - 1;
		}

		#endregion

		#region Method IPropertyGenerator.MoveListItemDown

		/// <summary>
		/// Moves the list item with the given index down. If moving is allowed, the new index of the
		/// item is returned.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The new index of the item, or -1 for no movement possible.</returns>
		public int MoveListItemDown(int index)
		{
			System.Collections.IList list = this.CheckListProperty();
			// The last item cannot move down. An index of Count - 1 or higher returns -1.
			if (index >= list.Count - 1)
				return -1;

			object temp = list[index];
			list[index] = list[index + 1];
			list[index + 1] = temp;
			this.RemapListContexts(k => k == index ? index + 1 : (k == index + 1 ? index : k));
			this.Value = list;

			return index + 1;
		}

		#endregion

		#region Method IPropertyGenerator.CreateListItemContext

		/// <summary>
		/// Creates a new context provider for the specified list item.
		/// </summary>
		/// <param name="parent">The parent context provider/</param>
		/// <param name="index">The index of the list item to create the context provider for.</param>
		/// <returns>The child context provider.</returns>
		public TorveNor.Utilities.IContextProvider CreateListItemContext(TorveNor.Utilities.IContextProvider parent, int index)
		{
			// At most one context is kept for each index. While an edit session is open, a
			// repeated request returns the same provider rather than starting a second session.
			if (this.childListContexts.ContainsKey(index))
				return this.childListContexts[index];

			object value = ((IPropertyGenerator)this).GetListValue(index);
			if (value == null)
				throw new System.InvalidOperationException("Cannot create context with null value.");

			if (value is TorveNor.Design.Flow.Mapping.DynamicObject)
			{
				TorveNor.Design.Flow.Mapping.DynamicObjectContextProvider provider = new TorveNor.Design.Flow.Mapping.DynamicObjectContextProvider((TorveNor.Design.Flow.Mapping.DynamicObject)value);
				// Completing the edit writes the item back through OnChildProviderEditCompleted,
				// which also removes this cache entry.
				provider.AfterEditComplete += new TorveNor.Utilities.ContextProviderEditCompleteEventHandler(this.OnChildProviderEditCompleted);
				this.childListContexts[index] = provider;
				return provider;
			}
			else
			{
				TorveNor.Utilities.ReflectionContextProvider provider = new TorveNor.Utilities.ReflectionContextProvider(value);
				provider.AfterEditComplete += new TorveNor.Utilities.ContextProviderEditCompleteEventHandler(this.OnChildProviderEditCompleted);
				this.childListContexts[index] = provider;
				return provider;
			}
		}

		#endregion

		#region Method IPropertyGenerator.CompleteListItemContext

		/// <summary>
		/// Completes the context of the list item and removes it from the property generator's state.
		/// </summary>
		/// <param name="index">The index of the list item.</param>
		/// <param name="completeType">What edit complete type the completion has.</param>
		public void CompleteListItemContext(int index, EditCompleteType completeType)
		{
			// Indexes that have no open context are ignored. Any write-back and removal happen in
			// the AfterEditComplete handler.
			if (this.childListContexts.ContainsKey(index))
				this.childListContexts[index].EditComplete(completeType);
		}

		#endregion

		#region Method CheckListProperty

		private System.Collections.IList CheckListProperty()
		{
			if (!((IPropertyGenerator)this).IsList)
				throw new System.InvalidOperationException("Current property is not a list.");

			// A null or non-list value is replaced by a new instance of the property type before
			// the second check. This means that reading a list property can write to the
			// dictionary and raise ValueChanged.
			System.Collections.IList list = this.Value as System.Collections.IList;
			if (list == null)
			{
				this.Value = System.Activator.CreateInstance(this.type);
				list = this.Value as System.Collections.IList;
			}
			if (list == null)
				throw new System.InvalidOperationException("Property is not a list.");

			return list;
		}

		#endregion

		#region Method IPropertyGenerator.CompleteAllSubContexts

		/// <summary>
		/// Completes all sub objects (lists and values), and everything underneath it.
		/// </summary>
		/// <param name="completeType">What edit complete type the completion is.</param>
		public void CompleteAllSubContexts(EditCompleteType completeType)
		{
			((IPropertyGenerator)this).CompleteValueContext(completeType);
			// The keys are copied first, because completing a context removes its entry from
			// childListContexts during the loop, and changing a Dictionary while enumerating it
			// throws.
			foreach (int index in this.childListContexts.Keys.ToArray())
				((IPropertyGenerator)this).CompleteListItemContext(index, completeType);
		}

		#endregion

		#region Method IPropertyGenerator.Submit

		/// <summary>
		/// Submits all pending data to the object in the IPropertyGenerator.
		/// </summary>
		public void Submit()
		{
			// Submit only passes the call on to open child sessions. It does not close them or
			// write their values back.
			if (childValueContext != null)
				childValueContext.Submit();

			foreach (var provider in this.childListContexts.Values)
			{
				if (provider == null)
					continue;

				provider.Submit();
			}
		}

		#endregion

		/// <summary>
		/// This event is fired when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This event is fired when one of the IPropertyGenerator's values changes.
		/// </summary>
		public event PropertyGeneratorEventHandler ValueChanged;

		/// <summary>
		/// Called when a specific property has changed.
		/// </summary>
		/// <param name="propertyName"></param>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Called when one of the IPropertyGenerator's values has changed.
		/// </summary>
		private void OnPropertyGeneratorValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this, new PropertyGeneratorEventArgs(this));
		}

		#region Method IPropertyGenerator.CreateValueContext

		/// <summary>
		/// Creates a <see cref="TorveNor.Utilities.IContextProvider"/> for the current 
		/// property generator's value (to support edit in dialog of primitive types).
		/// </summary>
		/// <param name="parent">The parent context provider.</param>
		/// <returns>The new <see cref="TorveNor.Utilities.IContextProvider"/>.</returns>
		public TorveNor.Utilities.IContextProvider CreateValueContext(
			TorveNor.Utilities.IContextProvider parent)
		{
			// Only one value session exists at a time. It is cleared when its edit completes.
			if (childValueContext != null)
				return childValueContext;

      // A missing value is created so that there is an object to edit.
      if (Value == null)
        Value = CreateNewValue();

			if (Value == null)
        throw new System.InvalidOperationException("Cannot create context with null value.");

				if (Value is TorveNor.Design.Flow.Mapping.DynamicObject)
				{
          childValueContext = new TorveNor.Design.Flow.Mapping.DynamicObjectContextProvider(
						(TorveNor.Design.Flow.Mapping.DynamicObject)Value);
				}
				else
				{
					childValueContext = new TorveNor.Utilities.ReflectionContextProvider(
						Value);
				}

			childValueContext.AfterEditComplete +=
				new TorveNor.Utilities.ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);

			return childValueContext;
		}

		#endregion

		#region Method OnChildProviderEditCompleted

		/// <summary>
		/// Called when one of the IPropertyGenerator's child context providers edit completion is completed,
		/// so that the value can be updated as necessary.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The arguments for the event.</param>
		private void OnChildProviderEditCompleted(TorveNor.Utilities.IContextProvider sender,
			TorveNor.Utilities.ContextProviderEditCompleteEventArgs args)
		{
			if (sender == null)
				return;
			// The handler is detached first, so each provider writes back at most once.
			sender.AfterEditComplete -= new TorveNor.Utilities.ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);

			if (sender == childValueContext)
			{
				// The Value setter already raises ValueChanged, so the event fires twice on this
				// path.
				Value = GetValueFromContext(childValueContext);
				OnPropertyGeneratorValueChanged();
				// The context is cleared after the write-back so that the next CreateValueContext
				// starts a new session.
				childValueContext = null;
			}
			else if (childListContexts.ContainsValue(sender))
			{
				var entry = childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
				// FirstOrDefault returns a default pair when nothing matches. The comparison
				// guards against that, even though ContainsValue was checked above.
				if (entry.Value == sender)
				{
					((IPropertyGenerator)this).SetListValue(entry.Key, GetValueFromContext(entry.Value));
					childListContexts.Remove(entry.Key);
				}
			}
		}

		#endregion

		#region Method GetValueFromContext

		/// <summary>
		/// Gets the value of the specified context.
		/// </summary>
		/// <param name="provider">The context provider.</param>
		/// <returns>The target of the context.</returns>
		private object GetValueFromContext(TorveNor.Utilities.IContextProvider provider)
		{
			if (provider is TorveNor.Utilities.ReflectionContextProvider)
				return ((TorveNor.Utilities.ReflectionContextProvider)provider).Target;
			else if (provider is TorveNor.Design.Flow.Mapping.DynamicObjectContextProvider)
				return ((TorveNor.Design.Flow.Mapping.DynamicObjectContextProvider)provider).Target;

			// Only the two provider types created in this class can be read back. Any other type
			// throws.
			throw new System.InvalidOperationException("Unknown context provider type.");
		}

		#endregion

		#region Method IPropertyGenerator.CompleteValueContext

		/// <summary>
		/// Completes the value context, and thus removes it from the property generator's state.
		/// </summary>
		/// <param name="completeType">What edit complete type the completion has.</param>
		public void CompleteValueContext(EditCompleteType completeType)
		{
			if (childValueContext == null)
				return;

			childValueContext.EditComplete(completeType);
		}

		#endregion

		#region Property IPropertyGenerator.Parent

		/// <summary>
		/// Gets/sets the ICategoryGenerator that owns this IPropertyGenerator.
		/// </summary>
		public ICategoryGenerator Parent { get; set; }

		#endregion

		#region Property IPropertyGenerator.SortKey

		/// <summary>
		/// Provides the sort key of this object
		/// </summary>
		public int SortKey
		{
			get { return sortKey; }
		}

		#endregion

		#region Property IGenerator.Label

		/// <summary>
		/// Gets the label of the current property.
		/// </summary>
		public string Label
		{
			get
			{
				return key;
			}
		}

		#endregion

		#region Property IGenerator.IsVisible

		/// <summary>
		/// Gets whether this generator is visible.
		/// </summary>
		public bool IsVisible
		{
			get { return true; }
		}

		#endregion

		#region Property IPropertyGeneratorWithHeight.Height

		/// <summary>
		/// Gets the desired height of this property in the editor (in pixels), if specified.
		/// </summary>
		public double? Height
		{
			get
			{
				// There is no editor attribute, so no height is specified and the editor's default
				// is used.
				return this.propertyEditorAttribute == null ? default(double?) : this.propertyEditorAttribute.Height;
			}
		}

		#endregion
	}
}

/*
 * Exposes one AbstractDefinedData member as an editable property. An editor is picked from
 * DefaultEditorRegistry by the member type, or by its array type for list members. Scalar values
 * are read and written through Value, which raises ValueChanged. List values are edited by index,
 * and nested context providers are handed out for the whole value or for single items. Those
 * providers are cached: the whole-value one in a field, the item ones in a map keyed by index that
 * is shifted or swapped as items move. When a provider finishes editing, its target is written
 * back into the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DefinedDataPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
    {
        private readonly AbstractDefinedData data;
        private PropertyEditorAttribute attribute;
        private int sortKey;
        private IContextProvider childValueContext = null;
        /// <summary>
        /// Maps list index to the open context for that item; it must be updated on every insert,
        /// remove or move so each context stays with its item.
        /// </summary>
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();

        public DefinedDataPropertyGenerator(AbstractDefinedData data, int sortKey)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            this.data = data;
            this.sortKey = sortKey;

            if(this.data.IsList)
                attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type.MakeArrayType());
			else
                attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type);

            // A member without a registered editor cannot be constructed, so attribute is never
            // null afterwards.
            if (attribute == null)
                throw new ArgumentException(string.Format("No editor found for '{0}' member of type '{1}'.", this.data.Name, this.data.Type), "data");
        }
		public string DisplayLabel
		{
			get { return data.Name; }
		}
		public ContextPropertyNodeLabelPosition DisplayLabelPosition
		{
			get { return ContextPropertyNodeLabelPosition.Unspecified; }
		}

		public string EditorClassName
        {
            get { return attribute.ClassName; }
        }

        public string MvcViewName
        {
            get { return attribute.MvcViewName; }
        }

        public IDictionary<string, object> EditorData
        {
            get 
            {
				// Only editors that supply extra data get a MemberInformation with the member name
				// and its type (the array type for lists); the current Value is passed along.
				PropertyEditorDataProviderAttribute prov = attribute as PropertyEditorDataProviderAttribute;
				if (prov != null)
                {
					MemberInformation memberInfo = new MemberInformation();
					memberInfo.MemberName = data.Name;
					memberInfo.MemberType = new QuameVex(data.IsList?data.Type.MakeArrayType():data.Type);
					return prov.GetEditorData(this.Value,memberInfo);                
                }
				return null;
            }
        }

        public object Value
        {
            get { return data.Value; }
            // Every write raises ValueChanged, including the writes back from list operations that
            // only changed items in place.
            set 
            {
                data.Value = value;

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

        public string Label { get { return data.Name; } }

        public bool IsVisible { get { return true; } }

        #endregion

        #region IPropertyGenerator Members

        /// <summary>
        /// List behaviour depends on the editor chosen, not on data.IsList directly.
        /// </summary>
        public bool IsList { get { return attribute is ArrayTypeEditorAttribute; } }

        public object GetListValue(int index)
        {
            IList list = CheckListProperty();
            return list[index];
        }

        public void SetListValue(int index, object value)
        {
            IList list = CheckListProperty();
            list[index] = value;
            // Value is reassigned with the same list so ValueChanged fires after an in-place item
            // change.
            Value = list;
        }

		public int AddListValue(string itemType)
		{
			var list = CheckListProperty();
			// Appending is an insert at Count, so a three-item list gets the new item at index 2 +
			// 1 = 3.
			return InsertListValue(list.Count, itemType);
		}

		public int InsertListValue(int index, string itemType)
		{
			var list = CheckListProperty();
			var listType = ArrayUtilities.GetListElementType(list.GetType());
			// The new element is an instance of the member's element type, created as a single
			// item rather than a list.
			var instance = DataUtilities.CreateInstance(new QuameVex(data.Type),false);
			// Contexts at or after the insertion point move up by one before the insert: contexts
			// at 0 and 2, with an insert at 1, end up at 0 and 3.
			ShiftListContexts(index, 1);
			
			if (list.GetType().IsArray)
			{
				// Arrays have a fixed size, so the items are copied out and a new, longer array
				// replaces the value; other lists are changed in place.
				var array = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
				list.CopyTo(array, 0);
				var newArray = ArrayUtilities.InsertItem(array, index, instance);
				Value = newArray;
				return index;
			}
			else
			{
				list.Insert(index, instance);
				this.Value = list;
				return index;
			}
		}

        public void RemoveListValue(int index)
        {
            IList list = CheckListProperty();
            Type listType = ArrayUtilities.GetListElementType(list.GetType());

            // The removed item's context is detached and dropped, and later contexts move down:
            // contexts at 1 and 3, with item 1 removed, leave one context at 2.
            IContextProvider removed;
            if (childListContexts.TryGetValue(index, out removed))
            {
                removed.AfterEditComplete -= OnChildProviderEditCompleted;
                childListContexts.Remove(index);
            }
            ShiftListContexts(index + 1, -1);

            if (list.GetType().IsArray)
            {
                // A new, shorter array is built by copying items before index as they are and
                // items after it shifted down by one.
                Array newArray = Array.CreateInstance(listType, list.Count - 1);

                for (int i = 0; i < index; i++)
                    newArray.SetValue(list[i], i);

                for (int i = index; i < newArray.Length; i++)
                    newArray.SetValue(list[i + 1], i);

                Value = newArray;
            }
            else
            {
                list.RemoveAt(index);
                Value = list;
            }
        }

        public int MoveListItemUp(int index)
        {
            IList list = CheckListProperty();

            // The first item cannot move up; -1 signals that nothing moved. Otherwise the new
            // index is returned, so item 3 moves to 2.
            if (index <= 0)
                return -1;

            object tmp = list[index];
            list[index] = list[index - 1];
            list[index - 1] = tmp;
            SwapListContexts(index, index - 1);
            Value = list;

            return index - 1;
        }

        public int MoveListItemDown(int index)
        {
            IList list = CheckListProperty();

            // The last item cannot move down, and neither can any item in an empty list, since
            // Count - 1 is -1.
            if (index >= list.Count - 1)
                return -1;

            object tmp = list[index];
            list[index] = list[index + 1];
            list[index + 1] = tmp;
            SwapListContexts(index, index + 1);
            Value = list;

            return index + 1;
        }

        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            // One context per index is reused until its edit completes or its index is removed.
            if (childListContexts.ContainsKey(index))
                return childListContexts[index];

            object value = GetListValue(index);

            if (value == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            // DynamicObject items get their own provider type; every other item is edited through
            // reflection.
            if (value is DynamicObject)
            {
                var dynContext = new DynamicObjectContextProvider((DynamicObject)value);
                dynContext.AfterEditComplete += OnChildProviderEditCompleted;
                childListContexts[index] = dynContext;
                return dynContext;
            }
            var context = new ReflectionContextProvider(value);
            context.AfterEditComplete += OnChildProviderEditCompleted;
            childListContexts[index] = context;
            return context;
        }

        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            if (childListContexts.ContainsKey(index))
                childListContexts[index].EditComplete(completeType);
        }

        #endregion

        /// <summary>
        /// A null value is replaced by a new empty list through the Value setter, which raises
        /// ValueChanged, so list operations never see null.
        /// </summary>
        private IList CheckListProperty()
        {
            if (!IsList)
                throw new InvalidOperationException("Current property is not a list.");

            IList list = Value as IList;
            if (list == null)
            {
                Value = DataUtilities.CreateInstance(new QuameVex(data.Type), true);
                list = Value as IList;
            }
            if (list == null)
                throw new InvalidOperationException("Property is not a list.");

            return list;
        }

        private void ShiftListContexts(int from, int delta)
        {
            // The map is rebuilt rather than changed in place, because re-keying in place could
            // overwrite entries that have not yet moved.
            var shifted = new Dictionary<int, IContextProvider>();
            foreach (KeyValuePair<int, IContextProvider> kvp in childListContexts)
                shifted[kvp.Key >= from ? kvp.Key + delta : kvp.Key] = kvp.Value;
            childListContexts = shifted;
        }

        private void SwapListContexts(int a, int b)
        {
            IContextProvider ca, cb;
            // Either index may lack a context; only the ones present are moved to the other index.
            bool hasA = childListContexts.TryGetValue(a, out ca);
            bool hasB = childListContexts.TryGetValue(b, out cb);
            childListContexts.Remove(a);
            childListContexts.Remove(b);
            if (hasA)
                childListContexts[b] = ca;
            if (hasB)
                childListContexts[a] = cb;
        }

        #region IPropertyGenerator Members

        /// <summary>
        /// Returns the cached context while one is open, so repeated calls edit the same object.
        /// </summary>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            if (childValueContext != null)
                return childValueContext;

            object value = data.Value; // Need to save the value so the reference is maintained correctly.

            // A missing value is created and stored directly in data, without raising
            // ValueChanged.
            if (value == null)
                data.Value = value = Utilities.Data.DataUtilities.CreateInstance(new QuameVex(data.Type), data.IsList);

            if (value == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            childValueContext = new ReflectionContextProvider(value);
            childValueContext.AfterEditComplete += OnChildProviderEditCompleted;
            return childValueContext;
        }

        /// <summary>
        /// The handler detaches itself, writes the edited target back, then forgets the context so
        /// the next request builds a new one.
        /// </summary>
        void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
                return;
            sender.AfterEditComplete -= OnChildProviderEditCompleted;

            if (sender == childValueContext)
            {
                Value = GetValueFromContext(childValueContext);
                childValueContext = null;
            }
            else if (childListContexts.ContainsValue(sender))
            {
                // A KeyValuePair default has a null Value, so the equality test confirms that a
                // real entry was found.
                KeyValuePair<int, IContextProvider> entry = childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
                if (entry.Value == sender)
                {
                    SetListValue(entry.Key, GetValueFromContext(entry.Value));
                    childListContexts.Remove(entry.Key);
                }
            }
        }

        /// <summary>
        /// Only the two provider types created here are supported; any other provider throws.
        /// </summary>
        object GetValueFromContext(IContextProvider provider)
        {
            if (provider is ReflectionContextProvider)
                return ((ReflectionContextProvider)provider).Target;
            else if (provider is DynamicObjectContextProvider)
                return ((DynamicObjectContextProvider)provider).Target;
            else
                throw new InvalidOperationException("Unknown context provider type.");
        }

        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (childValueContext == null)
                return;

            childValueContext.EditComplete(completeType);
        }

        #endregion

        #region ICategoryGenerator Members

        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            CompleteValueContext(completeType);

            // Keys are copied first, because a completion that triggers
            // OnChildProviderEditCompleted removes entries from the map during the loop.
            foreach (int key in childListContexts.Keys.ToArray())
                CompleteListItemContext(key, completeType);
        }

        /// <summary>
        /// Submits the open contexts without closing them or writing their targets back.
        /// </summary>
        public void Submit()
        {
            if (childValueContext != null)
                childValueContext.Submit();

            foreach (IContextProvider provider in childListContexts.Values)
            {
                if (provider == null)
                    continue;

                provider.Submit();
            }
        }

		/// <summary>
		/// Taken from the chosen editor attribute, which the constructor guarantees is set.
		/// </summary>
		public double? Height
		{
			get
			{
				return attribute == null ? null : attribute.Height;
			}
		}
		#endregion
	}
}

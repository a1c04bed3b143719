/*
 * Presents one AbstractDefinedData as an editable property, choosing its editor once in the
 * constructor from a custom attribute or the default registry. Every write, including each list
 * edit, ends by assigning Value, which stores into the data and raises ValueChanged. Sub-contexts
 * for the whole value or for single list items are created on demand, registered as owned by the
 * parent context and cached. When one reports edit completion, its target object is written back
 * and the context is dropped. List item contexts are keyed by index, so inserts, removals and
 * moves shift or swap the keys to follow their items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Linq;
using TorveNor;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// An implementation of <see cref="IPropertyGenerator" /> that uses a <see cref="AbstractDefinedData" /> object as data source.
    /// </summary>
    internal sealed class DefinedDataPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
    {
        #region members
        /// <summary>
        /// Source of the name, type and value; never null after construction.
        /// </summary>
        private readonly AbstractDefinedData data;
        /// <summary>
        /// Decides the editor class, view name, IsList and Height; the constructor guarantees it is
        /// non-null.
        /// </summary>
        private PropertyEditorAttribute attribute;
        private int sortKey;
        /// <summary>
        /// Open context for the whole value, or null when none is open.
        /// </summary>
        private IContextProvider childValueContext;
        /// <summary>
        /// Open item contexts keyed by the index of the item they edit; replaced, not edited, by
        /// ShiftListContexts.
        /// </summary>
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
        #endregion members

        #region constructors
        public DefinedDataPropertyGenerator(AbstractDefinedData data, int sortKey)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            this.data = data;
            this.sortKey = sortKey;

            // A custom editor wins; otherwise the registry is asked for T[] when the data is a
            // list and for T when it is not, and finding neither throws.
            var customAttribute = data.CustomEditorAttribute;
            if (customAttribute != null)
                attribute = customAttribute;
            else if (this.data.IsList)
                attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type.MakeArrayType());
            else
                attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type);
            if (attribute == null)
                throw new ArgumentException(string.Format("No editor found for '{0}' member of type '{1}'.", this.data.Name, this.data.Type), nameof(data));
        }
        #endregion constructors

        #region IPropertyGenerator implementation
        public event PropertyGeneratorEventHandler ValueChanged;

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
                // Only data-providing attributes produce editor data; the member type is given as
                // an array for lists, matching the constructor's lookup.
                if (attribute is PropertyEditorDataProviderAttribute provider)
                {
                    return provider.GetEditorData(this.Value,
                        new MemberInformation { MemberName = data.Name, MemberType = new TorveNor.Design.Flow.Mapping.QuameVex(data.IsList ? data.Type.MakeArrayType() : data.Type) });
                }
                return null;
            }
        }
        public object Value
        {
            get { return data.Value; }
            // Stores first, then notifies, so ValueChanged handlers read the new value.
            set
            {
                data.Value = value;
                if (ValueChanged != null)
                    ValueChanged(this, new PropertyGeneratorEventArgs(this));
            }
        }
        public ValidationIssue[] ValidationIssues
        {
            get { return new ValidationIssue[0]; }
        }
        public ICategoryGenerator Parent { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public int SortKey
        {
            get { return this.sortKey; }
        }
        public string Label
        {
            get { return this.data.Name; }
        }
        public bool IsVisible
        {
            get { return true; }
        }
        /// <summary>
        /// Follows the chosen editor rather than data.IsList, so list operations work only when an
        /// array editor was picked.
        /// </summary>
        public bool IsList
        {
            get { return this.attribute is ArrayTypeEditorAttribute; }
        }
        /// <summary>
        /// No range check here; an invalid index is left to the list's own indexer.
        /// </summary>
        public object GetListValue(int index)
        {
            return CheckListProperty()[index];
        }
        /// <summary>
        /// The list may be changed in place, and reassigning it is what raises ValueChanged.
        /// </summary>
        public void SetListValue(int index, object value)
        {
            var list = CheckListProperty();
            list[index] = value;
            this.Value = list;
        }
        /// <summary>
        /// Appending is an insert at Count.
        /// </summary>
        public int AddListValue(string itemType)
        {
            var list = CheckListProperty();
            return this.InsertListValue(list.Count, itemType);
        }
        /// <summary>
        /// The new element is made from data.Type. Contexts at or after index move up by one first:
        /// open contexts at 0 and 2, inserting at 1, end at 0 and 3. Arrays cannot grow, so a new
        /// array replaces Value; other lists get an in-place insert.
        /// </summary>
        public int InsertListValue(int index, string itemType)
        {
            var list = CheckListProperty();
            var elementType = ArrayUtilities.GetListElementType(list.GetType());
            var toAdd = DataUtilities.CreateInstance(new QuameVex(this.data.Type), false);
            this.ShiftListContexts(index, 1);
            if (list.GetType().IsArray)
            {
                // Copies the current items into a new array of the same element type, which
                // ArrayUtilities.InsertItem extends with toAdd at index.
                var a = System.Array.CreateInstance(list.GetType().GetElementType(), list.Count);
                list.CopyTo(a, 0);
                var newArray = ArrayUtilities.InsertItem(a, index, toAdd);
                this.Value = newArray;
                return index;
            }
            list.Insert(index, toAdd);
            this.Value = list;
            return index;
        }
        /// <summary>
        /// The removed item's context is unsubscribed and dropped, so it cannot write back later;
        /// later contexts move down by one: contexts at 1 and 3, removing 1, leave one at 2.
        /// </summary>
        public void RemoveListValue(int index)
        {
            var list = CheckListProperty();
            var elementType = ArrayUtilities.GetListElementType(list.GetType());
            IContextProvider removed;
            if (childListContexts.TryGetValue(index, out removed))
            {
                removed.AfterEditComplete -= this.OnChildProviderEditCompleted;
                childListContexts.Remove(index);
            }
            this.ShiftListContexts(index + 1, -1);
            if (list.GetType().IsArray)
            {
                // Builds an array one shorter, copying items before index as they are and items
                // after it one place lower.
                var a = System.Array.CreateInstance(elementType, list.Count - 1);
                for (int i = 0; i < index; i++)
                    a.SetValue(list[i], i);
                for (int i = index; i < a.Length; i++)
                    a.SetValue(list[i + 1], i);
                this.Value = a;
                return;
            }
            list.RemoveAt(index);
            this.Value = list;
        }
        /// <summary>
        /// Index 0 or below returns -1 with no change; otherwise the item and its context trade
        /// places with the one above and the new index is returned, so 2 becomes 1.
        /// </summary>
        public int MoveListItemUp(int index)
        {
            var list = CheckListProperty();
            if (index <= 0)
                return -1;
            var temp = list[index];
            list[index] = list[index - 1];
            list[index - 1] = temp;
            this.SwapListContexts(index, index - 1);
            this.Value = list;
            return index - 1;
        }
        /// <summary>
        /// The last index returns -1 with no change; otherwise the item swaps with the next one and
        /// its new index is returned.
        /// </summary>
        public int MoveListItemDown(int index)
        {
            var list = CheckListProperty();
            if (index >= list.Count - 1)
                return -1;
            var temp = list[index];
            list[index] = list[index + 1];
            list[index + 1] = temp;
            this.SwapListContexts(index, index + 1);
            this.Value = list;
            return index + 1;
        }
        /// <summary>
        /// Returns the cached context for index when one exists. Otherwise a null item throws, a
        /// DynamicObject gets a DynamicObjectContextProvider and any other item a
        /// ReflectionContextProvider; the parent owns it and completion writes it back.
        /// </summary>
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            if (childListContexts.ContainsKey(index))
                return childListContexts[index];
            var item = this.GetListValue(index);
            if (item == null)
                throw new System.InvalidOperationException("Cannot create context with null value.");
            if (item is DynamicObject)
            {
                var dynamicContext = new DynamicObjectContextProvider((DynamicObject)item);
                dynamicContext.AfterEditComplete += this.OnChildProviderEditCompleted;
                dynamicContext.Parent = parent;
                parent.AddOwnedContext(dynamicContext);
                childListContexts[index] = dynamicContext;
                return dynamicContext;
            }
            var context = new ReflectionContextProvider(item);
            context.AfterEditComplete += this.OnChildProviderEditCompleted;
            context.Parent = parent;
            parent.AddOwnedContext(context);
            childListContexts[index] = context;
            return context;
        }
        /// <summary>
        /// An index with no open context is ignored.
        /// </summary>
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            if (childListContexts.ContainsKey(index))
                childListContexts[index].EditComplete(completeType);
        }
        /// <summary>
        /// A non-list editor throws; a null value is replaced by a new list instance, which raises
        /// ValueChanged; a value that is still not an IList throws.
        /// </summary>
        private IList CheckListProperty()
        {
            if (!this.IsList)
                throw new InvalidOperationException("Current property is not a list.");
            var list = this.Value as IList;
            if (list == null)
            {
                this.Value = DataUtilities.CreateInstance(new QuameVex(this.data.Type), true);
                list = this.Value as IList;
            }
            if (list == null)
                throw new System.InvalidOperationException("Property is not a list.");
            return list;
        }
        /// <summary>
        /// Moves keys at or past from by delta into a new dictionary, so a moved key cannot
        /// overwrite an entry not yet read: keys 0, 1 and 2 with from 1 and delta 1 become 0, 2 and
        /// 3.
        /// </summary>
        private void ShiftListContexts(int from, int delta)
        {
            var shifted = new Dictionary<int, IContextProvider>();
            foreach (var kvp in childListContexts)
                shifted[kvp.Key >= from ? kvp.Key + delta : kvp.Key] = kvp.Value;
            childListContexts = shifted;
        }
        /// <summary>
        /// Swaps whichever of the two contexts exist; if only a has one, it moves to b and a is
        /// left empty.
        /// </summary>
        private void SwapListContexts(int a, int b)
        {
            IContextProvider ca, cb;
            var hasA = childListContexts.TryGetValue(a, out ca);
            var hasB = childListContexts.TryGetValue(b, out cb);
            childListContexts.Remove(a);
            childListContexts.Remove(b);
            if (hasA)
                childListContexts[b] = ca;
            if (hasB)
                childListContexts[a] = cb;
        }
        /// <summary>
        /// Returns the cached context if open. A null value is replaced by a new instance stored
        /// straight into the data, without ValueChanged. Unlike list items, the value always gets a
        /// ReflectionContextProvider.
        /// </summary>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            if (this.childValueContext != null)
                return childValueContext;
            var item = this.data.Value;
            if (item == null)
                this.data.Value = item = DataUtilities.CreateInstance(new QuameVex(this.data.Type), this.data.IsList);
            if (item == null)
                throw new System.InvalidOperationException("Cannot create context with null value.");

            childValueContext = new ReflectionContextProvider(item);
            childValueContext.AfterEditComplete += this.OnChildProviderEditCompleted;
            childValueContext.Parent = parent;
            parent.AddOwnedContext(childValueContext);
            return childValueContext;
        }
        /// <summary>
        /// Unhooks the context and detaches it from its parent, then writes its target back: the
        /// value context through Value, a list context through SetListValue at its current key. In
        /// both cases the cached entry is removed. The completion type in args is not read.
        /// </summary>
        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
                return;
            sender.AfterEditComplete -= this.OnChildProviderEditCompleted;
            if (sender.Parent != null)
            {
                sender.Parent.RemoveOwnedContext(sender);
                sender.Parent = null;
            }
            if (sender == childValueContext)
            {
                this.Value = this.GetValueFromContext(childValueContext);
                childValueContext = null;
                return;
            }
            if (childListContexts.ContainsValue(sender))
            {
                // When nothing matches, FirstOrDefault gives an entry with a null Value, which the
                // next check turns away.
                var entry = childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
                if (entry.Value == sender)
                {
                    this.SetListValue(entry.Key, this.GetValueFromContext(entry.Value));
                    childListContexts.Remove(entry.Key);
                }
            }
        }
        /// <summary>
        /// Only the two provider types created here are known; any other throws.
        /// </summary>
        private object GetValueFromContext(IContextProvider provider)
        {
            if (provider is ReflectionContextProvider)
                return ((ReflectionContextProvider)provider).Target;
            if (provider is DynamicObjectContextProvider)
                return ((DynamicObjectContextProvider)provider).Target;
            throw new System.InvalidOperationException("Unknown context provider type.");
        }
        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (childValueContext == null)
                return;
            childValueContext.EditComplete(completeType);
        }
        #endregion
        #region ICategoryGenerator implementation
        /// <summary>
        /// Keys are copied first because the completion handler can remove entries while this loop
        /// runs.
        /// </summary>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            this.CompleteValueContext(completeType);
            foreach (var key in childListContexts.Keys.ToArray())
                this.CompleteListItemContext(key, completeType);
        }
        /// <summary>
        /// Forwards Submit to each open context, which stays open and cached.
        /// </summary>
        public void Submit()
        {
            if (this.childValueContext != null)
                this.childValueContext.Submit();
            foreach (var child in this.childListContexts.Values)
                child?.Submit();
        }
        #endregion
        #region IEditorInformation Members

        /// <summary>
        /// Comes from the editor attribute; null only when no attribute is set.
        /// </summary>
        public double? Height
        {
            get
            {
                if (attribute == null)
                {
                    return null;
                }
                return attribute.Height;
            }
        }

        #endregion
    }
}

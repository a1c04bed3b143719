/*
 * Presents one AbstractDefinedData value as an editable property. The editor attribute is looked
 * up from the value's type, or from the array type for list data, and reads and writes go straight
 * to the data, with each write raising ValueChanged. List operations either rebuild arrays or edit
 * an IList in place, then reassign Value so listeners are notified. Nested objects are edited
 * through child context providers, cached once for the value and once per list index; when a
 * context reports completion, its target is written back and the cache entry is dropped.
 * ShiftListContexts and SwapListContexts keep the per-index cache aligned with the list as items
 * move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DefinedDataPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
    {
        private readonly AbstractDefinedData data;
        private PropertyEditorAttribute attribute;
        private int sortKey;

        public DefinedDataPropertyGenerator(AbstractDefinedData data, int sortKey)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            this.sortKey = sortKey;

            // List data is matched against the array of its element type, so the editor found for
            // that array type is used.
            if (this.data.IsList)
                this.attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type.MakeArrayType());
            else
                this.attribute = DefaultEditorRegistry.GetEditorForType(this.data.Type);

            // A type with no registered editor fails construction, so every instance holds a
            // non-null attribute.
            if (attribute == null)
                throw new ArgumentException(String.Format("No editor found for '{0}' member of type '{1}'.", this.data.Name, this.data.Type), "data");
        }

        public event PropertyGeneratorEventHandler ValueChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayLabel { get { return this.data.Name; } }
        public ContextPropertyNodeLabelPosition DisplayLabelPosition { get { return ContextPropertyNodeLabelPosition.Unspecified; } }
        public string EditorClassName { get { return this.attribute.ClassName; } }
        public string MvcViewName { get { return this.attribute.MvcViewName; } }
        public IDictionary<string, object> EditorData
        {
            get
            {
                // Only data-provider attributes supply editor data; they get the member name, the
                // type (the array type for lists) and the current value, and any other attribute
                // yields null.
                if (this.attribute is PropertyEditorDataProviderAttribute)
                {
                    var cast = (PropertyEditorDataProviderAttribute)this.attribute;
                    MemberInformation mi = new MemberInformation();
                    mi.MemberName = this.data.Name;
                    mi.MemberType = new Flow.Mapping.QuameVex(this.data.IsList ? this.data.Type.MakeArrayType() : this.data.Type);
                    return cast.GetEditorData(this.Value, mi);
                }
                else
                    return null;
            }
        }

        public object Value
        {
            get { return data.Value; }
            set
            {
                data.Value = value;
                // ValueChanged fires on every set, even when the value is unchanged.
                if (ValueChanged != null) ValueChanged(this, new PropertyGeneratorEventArgs(this));
            }
        }
        public ValidationIssue[] ValidationIssues { get { return new ValidationIssue[0]; } }

        public ICategoryGenerator Parent { get; set; }
        public int SortKey { get { return this.sortKey; } }
        public string Label { get { return this.data.Name; } }
        public bool IsVisible { get { return true; } }


        /// <summary>
        /// Whether the property is a list follows the chosen editor, not data.IsList.
        /// </summary>
        public bool IsList { get { return this.attribute is ArrayTypeEditorAttribute; } }
        public object GetListValue(int index)
        {
            var list = CheckListProperty();
            return list[index];
        }
        public void SetListValue(int index, object value)
        {
            var list = CheckListProperty();
            // The element is written in place, then Value is reassigned so that ValueChanged
            // fires.
            list[index] = value;
            this.Value = list;
        }
        public int AddListValue(string itemType)
        {
            var list = CheckListProperty();
            return this.InsertListValue(list.Count, itemType);
        }
        public int InsertListValue(int index, string itemType)
        {
            var list = CheckListProperty();
            var elementType = ArrayUtilities.GetListElementType(list.GetType());
            // A fresh instance built from data.Type is inserted, and the returned index is always
            // the requested one.
            object val = DataUtilities.CreateInstance(new Flow.Mapping.QuameVex(this.data.Type), false);
            if (list.GetType().IsArray)
            {
                // Arrays cannot grow, so the items are copied into a same-typed array and
                // InsertItem's result becomes the new Value.
                Array temp = Array.CreateInstance(list.GetType().GetElementType(), list.Count);

                list.CopyTo(temp, 0);

                var arr = ArrayUtilities.InsertItem(temp, index, val);

                // Cached contexts at or after the index move up one; inserting at 1 into three
                // items moves contexts 1 and 2 to 2 and 3.
                this.ShiftListContexts(index, 1);
                this.Value = arr;
                return index;
            }
            else
            {
                list.Insert(index, val);
                this.ShiftListContexts(index, 1);
                this.Value = list;
                return index;
            }
        }
        public void RemoveListValue(int index)
        {
            var list = CheckListProperty();
            var elementType = ArrayUtilities.GetListElementType(list.GetType());
            if (list.GetType().IsArray)
            {
                // The array branch builds a shorter copy: removing index 1 from [a, b, c] copies
                // a, then copies c into slot 1, giving [a, c].
                Array temp = Array.CreateInstance(elementType, list.Count - 1);
                for (int i = 0; i < index; i++)
                    temp.SetValue(list[i], i);
                for (int i = index; i < temp.Length; i++)
                    temp.SetValue(list[i + 1], i);
                // The context at the removed index is unsubscribed and dropped, and the later ones
                // move down one.
                this.ShiftListContexts(index, -1);
                this.Value = temp;
            }
            else
            {
                list.RemoveAt(index);
                this.ShiftListContexts(index, -1);
                this.Value = list;
            }
        }
        public int MoveListItemUp(int index)
        {
            var list = CheckListProperty();
            // The first item cannot move up, which is reported as -1; otherwise it swaps with its
            // neighbour and the new index is returned, so index 2 becomes 1.
            if (index <= 0)
                return -1;

            var val = list[index];
            list[index] = list[index - 1];
            list[index - 1] = val;
            this.SwapListContexts(index, index - 1);
            this.Value = list;
            return index - 1;
        }
        public int MoveListItemDown(int index)
        {
            var list = CheckListProperty();
            // The last item, or any index at or past it, cannot move down and returns -1.
            if (index >= list.Count - 1)
                return -1;

            var val = list[index];
            list[index] = list[index + 1];
            list[index + 1] = val;
            this.SwapListContexts(index, index + 1);
            this.Value = list;
            return index + 1;
        }
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            // There is one context per index, and a repeated request returns the cached one. The
            // cache is keyed by position, so inserts and removes shift it.
            if (this.childListContexts.ContainsKey(index))
                return this.childListContexts[index];

            var val = this.GetListValue(index);
            // A null element has nothing to edit, so no context is made for it.
            if (val == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            // Dynamic objects get their own provider type, whose target GetValueFromContext
            // reads back when the context completes.
            if (val is Flow.Mapping.DynamicObject)
            {
                var context = new DynamicObjectContextProvider((Flow.Mapping.DynamicObject)val);
                context.AfterEditComplete += this.OnChildProviderEditCompleted;
                this.childListContexts[index] = context;
                return context;
            }
            else
            {
                var context = new ReflectionContextProvider(val);
                context.AfterEditComplete += this.OnChildProviderEditCompleted;
                this.childListContexts[index] = context;
                return context;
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

            var list = this.Value as IList;
            // A missing or non-list value is replaced by a newly created instance assigned through
            // Value, which raises ValueChanged.
            if (list == null)
            {
                this.Value = DataUtilities.CreateInstance(new Flow.Mapping.QuameVex(this.data.Type), true);
                list = this.Value as IList;
            }
            if (list == null)
                throw new InvalidOperationException("Property is not a list.");
            return list;
        }


        private IContextProvider childValueContext = null;
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // One value context is reused until its completion clears the cache.
            if (this.childValueContext != null)
                return this.childValueContext;

            object val = this.data.Value;
            // A null value is replaced by a new instance stored directly on the data, so no
            // ValueChanged is raised here.
            if (val == null)
                this.data.Value = val = DataUtilities.CreateInstance(new Flow.Mapping.QuameVex(this.data.Type), this.data.IsList);
            if (val == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            this.childValueContext = new ReflectionContextProvider(val);
            this.childValueContext.AfterEditComplete += this.OnChildProviderEditCompleted;
            return this.childValueContext;
        }

        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null) return;
            // Unsubscribing first means each context writes back at most once.
            sender.AfterEditComplete -= this.OnChildProviderEditCompleted;

            if (sender == this.childValueContext)
            {
                // The edited target becomes the new Value, and clearing the field lets the next
                // CreateValueContext build a fresh context.
                this.Value = this.GetValueFromContext(this.childValueContext);
                this.childValueContext = null;
            }
            else if (this.childListContexts.ContainsValue(sender))
            {
                // The key is the list index the context is cached under; its target is written
                // into that slot through SetListValue, and the entry is then removed.
                var kvp = this.childListContexts.FirstOrDefault(kvp1 => kvp1.Value == sender);
                if (kvp.Value == sender)
                {
                    this.SetListValue(kvp.Key, this.GetValueFromContext(kvp.Value));
                    this.childListContexts.Remove(kvp.Key);
                }
            }
        }

        private object GetValueFromContext(IContextProvider provider)
        {
            // Both provider types expose Target; any other type throws.
            if (provider is ReflectionContextProvider)
                return ((ReflectionContextProvider)provider).Target;
            if (provider is DynamicObjectContextProvider)
                return ((DynamicObjectContextProvider)provider).Target;
            throw new InvalidOperationException("Unknown context provider type.");
        }

        private void ShiftListContexts(int index, int delta)
        {
            // A new dictionary is built instead of renaming keys in place, so a shifted key cannot
            // overwrite one not yet visited.
            var shifted = new Dictionary<int, IContextProvider>();
            foreach (var kvp in this.childListContexts)
            {
                if (kvp.Key < index)
                    shifted[kvp.Key] = kvp.Value;
                else if (delta < 0 && kvp.Key == index)
                {
                    if (kvp.Value != null)
                        kvp.Value.AfterEditComplete -= this.OnChildProviderEditCompleted;
                }
                else
                    shifted[kvp.Key + delta] = kvp.Value;
            }
            this.childListContexts = shifted;
        }

        private void SwapListContexts(int a, int b)
        {
            IContextProvider ca, cb;
            // Either index may lack a context; only the contexts present are moved to the other
            // index.
            var hasA = this.childListContexts.TryGetValue(a, out ca);
            var hasB = this.childListContexts.TryGetValue(b, out cb);
            this.childListContexts.Remove(a);
            this.childListContexts.Remove(b);
            if (hasA)
                this.childListContexts[b] = ca;
            if (hasB)
                this.childListContexts[a] = cb;
        }

        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (this.childValueContext == null) return;
            this.childValueContext.EditComplete(completeType);
        }
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            this.CompleteValueContext(completeType);
            // Keys are copied first because completion can reach OnChildProviderEditCompleted,
            // which removes entries from childListContexts.
            foreach (var i in this.childListContexts.Keys.ToArray())
                this.CompleteListItemContext(i, completeType);
        }

        public void Submit()
        {
            // Submits the value context and every cached list context, skipping null entries.
            if (this.childValueContext != null)
                this.childValueContext.Submit();
            foreach (var context in this.childListContexts.Values)
            {
                if(context == null)
                    continue;
                context.Submit();
            }
        }


        #region IPropertyGeneratorWithHeight

        public double? Height
        {
            // The height comes from the editor attribute's Height, which may be null.
            get { return this.attribute == null ? null : this.attribute.Height; }
        }

        #endregion
    }
}

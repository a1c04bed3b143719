/*
 * Exposes one reflected member of a target object as an editable property-grid entry. The
 * constructor reads the accessor's attributes to set the label, ordering, help key, focus, height,
 * editor and visibility. Value reads and writes pass through the editor attribute's conversion and
 * TypeUtilities.ChangeType, then mark an IORMEntity target dirty and raise ValueChanged when the
 * target cannot notify by itself. Complex values and list items are edited through child
 * ReflectionContextProvider instances, one cached for the value and one per list index. When a
 * child finishes, OnChildProviderEditCompleted writes its target back into the member or list
 * slot. List edits first complete, as canceled, the child contexts at the indices they affect.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.Design.Properties.Internal.Commands;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Property generator for concrete object context providers.
    /// </summary>
    internal sealed class ReflectionPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithHelpKey, IPropertyGeneratorWithHeight, IPropertyGeneratorWithFocus, IMultiEditPropertyGenerator
    {
        internal AccessorKey Key { get; private set; }
        internal DataMemberAccessor InternalAccessor { get { return this.dma; } }
        private DataMemberAccessor dma;
        private ReflectionContextProvider provider;
        private ReflectionContextProvider childValueContext;
        private Dictionary<int, ReflectionContextProvider> childListContexts = new Dictionary<int, ReflectionContextProvider>();
        private object target;
        private bool isEmbeddedEditor;
        private bool hasEnumTarget;
        private AbstractPropertyHiddenAttribute[] hiddenAttributes;
        private PropertyEditorAttribute propertyEditorAttribute;

        /// <summary>
        /// Only a ReflectionContextProvider is accepted. Its Target is captured once, and from then
        /// on the field changes only through ResetEnumTarget in the Value setter.
        /// </summary>
        public ReflectionPropertyGenerator(IContextProvider provider, AccessorKey key, DataMemberAccessor dma)
        {
            if (dma == null)
                throw new ArgumentNullException("dma");
            if (key == null)
                throw new ArgumentNullException("key");
            if (provider == null)
                throw new ArgumentNullException("provider");
            if (!(provider is ReflectionContextProvider))
                throw new ArgumentException("This generator can only be used with reflection context providers.", "provider");

            this.provider = (ReflectionContextProvider)provider;
            this.dma = dma;
            this.Key = key;
            this.target = this.provider.Target;
            // For an enum target the generator edits the target itself rather than a member of it,
            // and GetValue and the Value setter branch on this flag.
            hasEnumTarget = this.target.GetType().IsEnum;

            // A null result from GetCustomAttributes is replaced by an empty array so OfType can
            // run, and the first classification attribute supplies the order and the display name.
            PropertyClassificationAttribute pcAttr = (this.dma.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]).
                OfType<PropertyClassificationAttribute>().FirstOrDefault();
            if (pcAttr != null)
            {
                SortKey = pcAttr.Order;
                DisplayLabel = pcAttr.OverridePropertyName;
                if (string.IsNullOrEmpty(DisplayLabel))
                    DisplayLabel = this.dma.Name;
            }
            else
            {
                // Without a classification attribute the sort key is -1 and the display label is
                // the member name.
                SortKey = -1;
                DisplayLabel = this.dma.Name;
            }

            // Label stays the raw member name even when DisplayLabel is overridden.
            // ReflectionRootCategoryGenerator uses it as the key for dependant properties.
            Label = dma.Name;


            // Only the first HelpKeyAttribute returned is read. If that entry is not actually a
            // HelpKeyAttribute, HelpKey stays null.
            object[] attrs = this.dma.GetCustomAttributes(typeof(HelpKeyAttribute), true) ?? new object[0];
            if (attrs.Length > 0)
            {
                HelpKeyAttribute attr = attrs[0] as HelpKeyAttribute;
                if (attr != null)
                    HelpKey = attr.KeyName;
            }

            // Any FocusAttribute at all is enough to set Focused.
            attrs = this.dma.GetCustomAttributes(typeof(FocusAttribute), true) ?? new object[0];
            if (attrs.Length > 0)
                Focused = true;

            // Hidden-attribute rules are cached here and evaluated again each time
            // UpdateVisibleState runs.
            hiddenAttributes = (this.dma.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true) ?? new object[0]).
                OfType<AbstractPropertyHiddenAttribute>().
                ToArray();

            // Reading PropertyEditorAttribute here also fills the lazily cached field, which
            // IsList and the list helpers read directly without the getter.
            if (PropertyEditorAttribute != null)
                Height = PropertyEditorAttribute.Height;

            // Sets initial visibility. PropertyChanged is raised only if the result differs from
            // the default false.
            UpdateVisibleState();
        }

        /// <summary>
        /// Only targets implementing IORMEntity are marked dirty, and other targets are left
        /// untouched.
        /// </summary>
        private void SetDirty()
        {
            (this.target as IORMEntity)?.SetDirty();
        }

        #region IPropertyGenerator Members

        public string DisplayLabel
        {
            get;
            private set;
        }

        /// <summary>
        /// Looked up on every read rather than cached, and Unspecified when the member has no
        /// label-position attribute.
        /// </summary>
        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get
            {
                PropertyLabelPositionAttribute attr = (dma.GetCustomAttributes(typeof(PropertyLabelPositionAttribute), true) ?? new object[0]).
                    OfType<PropertyLabelPositionAttribute>().
                    FirstOrDefault();
                if (attr != null)
                    return attr.LabelPosition;

                return ContextPropertyNodeLabelPosition.Unspecified;
            }
        }

        /// <summary>
        /// Resolved lazily. An explicit attribute is used only when exactly one is declared;
        /// otherwise the default registry's editor for the member's DataType is used. If the
        /// registry yields null, the lookup repeats on every read.
        /// </summary>
        internal PropertyEditorAttribute PropertyEditorAttribute
        {
            get
            {
                if (propertyEditorAttribute == null)
                {
                    object[] attrs = dma.GetCustomAttributes(typeof(PropertyEditorAttribute), true);
                    if (attrs != null && attrs.Length == 1 && attrs[0] is PropertyEditorAttribute)
                    {
                        propertyEditorAttribute = (PropertyEditorAttribute)attrs[0];
                    }
                    else
                    {
                        propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(dma.DataType);
                    }
                }
                   

                return propertyEditorAttribute;
            }
        }

        /// <summary>
        /// The getter converts the raw member value into the editor's TypeOverride. The setter
        /// converts back to the member's DataType and then coerces the result with ChangeType.
        /// </summary>
        public object Value
        {
            get
            {
                object currentValue = GetValue();
                if (this.PropertyEditorAttribute != null)
                    currentValue = this.propertyEditorAttribute.Convert(this.propertyEditorAttribute.TypeOverride, currentValue);
                return currentValue;
            }
            set
            {
                if (this.PropertyEditorAttribute != null)
                    value = this.propertyEditorAttribute.Convert(dma.DataType, value);

                // Null skips coercion so that the member can be cleared.
                if (value != null)
                    value = TypeUtilities.ChangeType(value, dma.DataType);

                // Assigning a value of the enum type itself makes the provider replace the target,
                // since the enum is the edited object and has no member to set.
                if (hasEnumTarget && value != null && value.GetType() == target.GetType())
                {
                    this.target = provider.ResetEnumTarget(value);
                }
                else
                {
                    dma.SetValue(target, value);
                }
                // Dirty marking and change notification run on every assignment, even if the new
                // value equals the old one.
                SetDirty();
                OnAccessorTargetObjectPropertyChanged();
            }
        }

        public string EditorClassName
        {
            get
            {
                PropertyEditorAttribute attr = this.PropertyEditorAttribute;
                if (attr == null)
                    return string.Empty;
                return attr.ClassName;
            }
        }

        public string MvcViewName
        {
            get
            {
                PropertyEditorAttribute attr = this.PropertyEditorAttribute;
                if (attr == null)
                    return string.Empty;
                return attr.MvcViewName;
            }
        }

        /// <summary>
        /// Editors that are not data providers get a fresh empty dictionary. For embedded editors
        /// the current value's full type name is kept between calls, and when it differs from the
        /// stored one "ForceRefresh" is added. For example, if the value changes from type A to
        /// type B, the next read adds ForceRefresh and stores B's name, and the read after that
        /// omits it. An empty stored name, as before CreateValueContext has run, never forces a
        /// refresh.
        /// </summary>
        public IDictionary<string, object> EditorData
        {
            get
            {
                PropertyEditorDataProviderAttribute attr = this.PropertyEditorAttribute as PropertyEditorDataProviderAttribute;
                if (attr == null)
                    return new Dictionary<string, object>();

                IDictionary<string, object> editorData = attr.GetEditorData(target, (MemberInformation)this.dma.Target);
                if (isEmbeddedEditor)
                {
                    if (!string.IsNullOrEmpty(embedValueType))
                    {
                        if (embedValueType != Value?.GetType().FullName)
                        {
                            editorData.Add("ForceRefresh", true);
                        }
                    }
                    embedValueType = Value?.GetType().FullName;
                }

                return editorData;
            }
        }

        private bool isVisible;
        private string embedValueType;

        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                if (this.isVisible == value)
                    return;

                this.isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Reads the cached field, so it is false until PropertyEditorAttribute has been evaluated,
        /// which the constructor does.
        /// </summary>
        public bool IsList
        {
            get { return this.propertyEditorAttribute is ArrayTypeEditorAttribute; }
        }

        /// <summary>
        /// Members that cannot be both read and written are always hidden. Otherwise the member is
        /// visible unless any cached hidden attribute reports hidden for the current target.
        /// DependantPropertyChanged reruns this check.
        /// </summary>
        internal void UpdateVisibleState()
        {
            if (this.dma == null || !this.dma.CanRead || !this.dma.CanWrite)
            {
                IsVisible = false;
                return;
            }

            if (ArrayUtilities.IsEmpty(hiddenAttributes))
            {
                IsVisible = true;
                return;
            }

            foreach (AbstractPropertyHiddenAttribute attr in hiddenAttributes)
            {
                if (attr.IsHidden(this.target, this.dma.Target))
                {
                    IsVisible = false;
                    return;
                }
            }

            IsVisible = true;
        }

        /// <summary>
        /// Throws if the property is not a list or its value is null. The index is passed straight
        /// to the list indexer.
        /// </summary>
        public object GetListValue(int index)
        {
            System.Collections.IList list = CheckListProperty();
            return list[index];
        }

        /// <summary>
        /// The item is written into the list and the whole list is then reassigned through Value,
        /// so conversion, dirty marking and ValueChanged all run.
        /// </summary>
        public void SetListValue(int index, object value)
        {
            System.Collections.IList list = CheckListProperty();
            list[index] = value;
            Value = list;
        }

        /// <summary>
        /// Tells OnChildProviderEditCompleted whether a canceled list item should be deleted.
        /// InsertListValue sets it to RemoveValue so that a freshly added item can be removed again
        /// on cancel. It returns to KeepValue after each list child completes.
        /// </summary>
        private enum EditCancelEvent { RemoveValue, KeepValue };
        private EditCancelEvent editCancelEvent = EditCancelEvent.KeepValue;

        /// <summary>
        /// Creates an empty list first if the value is null, then inserts at the end.
        /// </summary>
        public int AddListValue(string itemType)
        {
            System.Collections.IList list = CheckListProperty(true);

            return InsertListValue(list.Count, itemType);
        }

        /// <summary>
        /// Contexts from the index onward are completed as canceled because the items they wrap
        /// will shift. The element type comes from the list type when itemType is blank, or else
        /// from the known-type attribute whose Label matches. For example, inserting at index 1 in
        /// a three-item list cancels contexts 1 and 2, inserts at 1 and returns 1.
        /// </summary>
        public int InsertListValue(int index, string itemType)
        {
            System.Collections.IList list = CheckListProperty(true);

            for (int i = index; i < list.Count; i++)
                CompleteListItemContext(i, EditCompleteType.Canceled);

            Type elementType = null;
            if (itemType == null || itemType.Trim().Length == 0)
            {
                elementType = ArrayUtilities.GetListElementType(list.GetType());
            }
            else
            {
                PropertyGridKnownTypeAttribute attr = (dma.KnownTypeAttributes ?? new PropertyGridKnownTypeAttribute[0]).
                    FirstOrDefault(a => a.Label == itemType);
                if (attr != null)
                    elementType = TypeUtilities.FindTypeByFullName(attr.TypeName, true);
            }
            if (elementType == null)
                throw new InvalidOperationException("Could not determine array item type.");

            // The element type needs a public parameterless constructor, or this call throws.
            object itemValue = Activator.CreateInstance(elementType);
            this.editCancelEvent = EditCancelEvent.RemoveValue;

            // Arrays cannot grow, so a copy with the new item inserted is built and assigned.
            // Other lists are modified in place and then reassigned.
            if (list.GetType().IsArray)
            {
                Array arr = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
                list.CopyTo(arr, 0);
                Array newArr = ArrayUtilities.InsertItem(arr, index, itemValue);
                this.Value = newArr;
                return index;
            }
            else
            {
                list.Insert(index, itemValue);
                this.Value = list;
                return index;
            }
         
        }

        /// <summary>
        /// Cancels contexts from the index onward, like InsertListValue. For arrays a new array one
        /// element shorter is built: items before the index keep their slots and later items move
        /// down by one. For example, removing index 1 from [a, b, c] gives [a, c].
        /// </summary>
        public void RemoveListValue(int index)
        {
            System.Collections.IList list = CheckListProperty();
            Type elementType = ArrayUtilities.GetListElementType(list.GetType());

            for (int i = index; i < list.Count; i++)
                CompleteListItemContext(i, EditCompleteType.Canceled);

            if (list.GetType().IsArray)
            {
                Array arr = Array.CreateInstance(list.GetType().GetElementType(), list.Count - 1);
                for (int i = 0; i < index; i++)
                    arr.SetValue(list[i], i);
                for (int i = index; i < arr.Length; i++)
                    arr.SetValue(list[i + 1], i);
                this.Value = arr;
            }
            else
            {
                list.RemoveAt(index);
                this.Value = list;
            }
        }

        /// <summary>
        /// Returns -1 for the first item. Otherwise it cancels both affected contexts, swaps the
        /// item with its predecessor in place (array slots can be assigned too), reassigns the list
        /// and returns the new index.
        /// </summary>
        public int MoveListItemUp(int index)
        {
            System.Collections.IList list = CheckListProperty();
            if (index <= 0)
                return -1;

            CompleteListItemContext(index - 1, EditCompleteType.Canceled);
            CompleteListItemContext(index, EditCompleteType.Canceled);
            object val = list[index];
            list[index] = list[index - 1];
            list[index - 1] = val;
            this.Value = list;

            return index - 1;
        }

        /// <summary>
        /// Returns -1 for the last item and for an empty list. Otherwise it swaps the item with its
        /// successor and returns index + 1.
        /// </summary>
        public int MoveListItemDown(int index)
        {
            System.Collections.IList list = CheckListProperty();
            if (index >= list.Count - 1)
                return -1;

            CompleteListItemContext(index, EditCompleteType.Canceled);
            CompleteListItemContext(index + 1, EditCompleteType.Canceled);
            object val = list[index];
            list[index] = list[index + 1];
            list[index + 1] = val;
            this.Value = list;

            return index + 1;
        }

        /// <summary>
        /// Contexts are cached per index, so a repeated request returns the existing context even
        /// when a different parent is passed. Items implementing IParentContextTargetAware receive
        /// this target as their parent. The new context is owned by the parent, and its completion
        /// is routed to OnChildProviderEditCompleted.
        /// </summary>
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            if (childListContexts.ContainsKey(index))
                return childListContexts[index];

            object item = GetListValue(index);
            if (item == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            IParentContextTargetAware parentAware = item as IParentContextTargetAware;
            if (parentAware != null)
                parentAware.SetParent(this.target);

            ReflectionContextProvider result = new ReflectionContextProvider(item);

            result.AfterEditComplete += OnChildProviderEditCompleted;
            parent.AddOwnedContext(result);
            result.Parent = parent;

            childListContexts[index] = result;

            return result;
        }

        /// <summary>
        /// Does nothing for an index that has no cached context.
        /// </summary>
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            if (!childListContexts.ContainsKey(index))
                return;
            childListContexts[index].EditComplete(completeType);
        }

        private System.Collections.IList CheckListProperty()
        {
            return CheckListProperty(false);
        }

        /// <summary>
        /// Makes sure that this property is a list, optionally creating an empty
        /// one when the current value is null.
        /// </summary>
        private System.Collections.IList CheckListProperty(bool createIfNull)
        {
            // Throws for non-list editors. If the value is null and createIfNull is set, an empty
            // array or List<T> is created and assigned through Value. The element type is the
            // editor's TypeOverride when the editor opts in through IUseOverridenType. For a
            // non-array member whose type is not exactly that List<T>, nothing is created and the
            // call ends in the "Property is not a list." exception.
            if (!IsList)
                throw new InvalidOperationException("Current property is not a list.");
           
            object val = Value;
            if (val == null)
            {
                if (createIfNull)
                {
                    Type type = ArrayUtilities.GetListElementType(dma.DataType);
                    if(propertyEditorAttribute is IUseOverridenType && (propertyEditorAttribute as IUseOverridenType).UseOverridenType)
                    {
                        type = propertyEditorAttribute.TypeOverride;
                    }
                    if (dma.DataType.IsArray)
                    {
                        Array arr = Array.CreateInstance(type, 0);
                        val = arr;
                        this.Value = arr;
                    }
                    else
                    {
                        Type listType = typeof(List<>).MakeGenericType(type);
                        if (listType == dma.DataType)
                        {
                            Value = val = Activator.CreateInstance(listType);
                        }
                    }
                }
            }
           
            System.Collections.IList list = val as System.Collections.IList;
            if (!(val is System.Collections.IList))
                throw new InvalidOperationException("Property is not a list.");
            return list;
        }

        /// <summary>
        /// The keys are copied to an array first, so the dictionary may change while the loop runs.
        /// </summary>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            CompleteValueContext(completeType);
            foreach (int index in childListContexts.Keys.ToArray())
                CompleteListItemContext(index, completeType);
        }

        /// <summary>
        /// Submits the value context and all list contexts without completing them, so they stay
        /// cached.
        /// </summary>
        public void Submit()
        {
            if (childValueContext != null)
                childValueContext.Submit();

            foreach (IContextProvider listContext in childListContexts.Values)
            {
                if (listContext != null)
                    listContext.Submit();
            }
        }

        public ICategoryGenerator Parent
        {
            get;
            set;
        }

        public int SortKey
        {
            get;
            private set;
        }

        public string Label
        {
            get;
            private set;
        }

        public string HelpKey
        {
            get;
            set;
        }

        public double? Height
        {
            get;
            private set;
        }

        public bool Focused
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false only when there is no accessor or the member carries
        /// IgnoreInMultiEditAttribute.
        /// </summary>
        public bool SupportsMultiEdit
        {
            get
            {
                if (dma == null)
                    return false;

                if (dma.GetCustomAttributes(true).OfType<IgnoreInMultiEditAttribute>().FirstOrDefault() != null)
                    return false;

                return true;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyGeneratorEventHandler ValueChanged;

        /// <summary>
        /// Listen to changes in the accessor target object's properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAccessorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                OnPropertyChanged("IsVisible");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// ValueChanged is raised only for targets that do not implement INotifyPropertyChanged.
        /// For targets that do, ReflectionRootCategoryGenerator listens to the target's own event
        /// instead.
        /// </summary>
        private void OnAccessorTargetObjectPropertyChanged()
        {
            if (ValueChanged != null && !(target is INotifyPropertyChanged))
                ValueChanged(this, new PropertyGeneratorEventArgs(this));
        }

        #endregion

        #region IOwnerContextPropertyGenerator Members

        /// <summary>
        /// Builds or reuses the child context that edits the member's complex value. An existing
        /// context is reused when its target has the same type as the current value; otherwise it
        /// is disposed and replaced. A null value is filled with a new instance of the member type.
        /// Interfaces and abstract types are rejected, and any other creation failure is wrapped in
        /// a BusinessRuleException.
        /// </summary>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // The embedded-editor flag is refreshed on every call and affects EditorData and the
            // completion handling.
            object[] attrs = dma.GetCustomAttributes(typeof(EmbeddedEditorAttribute), true);
            this.isEmbeddedEditor = attrs != null && attrs.Length > 0;

            object val = dma.GetValue(target);

            if (childValueContext != null)
            {
                if(childValueContext.Target?.GetType() == val?.GetType())
                {
                    return childValueContext;
                }

                childValueContext.Dispose();
            }

            if (val == null)
            {
                try
                {
                    if (dma.DataType.IsInterface)
                        throw new BusinessRuleException(string.Format(
                            "Could not create instance of type '{0}' because it is an interface.", dma.DataType.Name));
                    if (dma.DataType.IsAbstract)
                        throw new BusinessRuleException(string.Format(
                            "Could not create instance of type '{0}' because it is an abstract type.", dma.DataType.Name));

                    
                    dma.SetValue(target, val = Activator.CreateInstance(dma.DataType));
                    // Except for embedded editors, the parent is told about the created default
                    // value through a SetValueCommand for this generator's path.
                    if (!isEmbeddedEditor && parent != null)
                        parent.OwnedContextValueChanged(provider, new SetValueCommand(provider, this.GetPath(), null, null));
                    OnAccessorTargetObjectPropertyChanged();
                }
                catch (BusinessRuleException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new BusinessRuleException("Could not create default value for property.", e);
                }
                
            }

            // Editors using an overridden type receive the value converted to TypeOverride, and
            // the same conversion is applied when a saved child value is written back.
            if (this.propertyEditorAttribute is IUseOverridenType && (this.propertyEditorAttribute as IUseOverridenType).UseOverridenType)
            {
                val = this.propertyEditorAttribute.Convert(this.propertyEditorAttribute.TypeOverride, val);
            }
            IParentContextTargetAware parentAware = val as IParentContextTargetAware;
            if (parentAware != null)
                parentAware.SetParent(target);

            childValueContext = new ReflectionContextProvider(val);

            childValueContext.AfterEditComplete += OnChildProviderEditCompleted;
            // Embedded editors remember the value's type name for the ForceRefresh check in
            // EditorData, and forward node changes from the child to the parent as an Update of
            // this generator.
            if (isEmbeddedEditor)
            {
                embedValueType = Value?.GetType().FullName;

                childValueContext.NodeChanged += OnChildValueContextNodeChanged;
            }
            parent.AddOwnedContext(childValueContext);
            childValueContext.Parent = parent;

            return childValueContext;
        }

        /// <summary>
        /// Only a parent that is a GeneratorBasedContextProvider is notified.
        /// </summary>
        private void OnChildValueContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            GeneratorBasedContextProvider parent = this.childValueContext.Parent as GeneratorBasedContextProvider;
            if (parent != null)
                parent.OnNodeChanged(ContextProviderEventType.Update, this);
        }

        /// <summary>
        /// Unsubscribes first so that each child is handled once. For the value context, a save
        /// writes the child's target back into the member; after either a save or a cancel, the
        /// child is removed from its parent and the reference is cleared. For a list context, a
        /// save writes the item back into its slot, while a cancel removes the item only after an
        /// insert. The cached context is then dropped.
        /// </summary>
        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
                return;
            sender.AfterEditComplete -= OnChildProviderEditCompleted;

            if (isEmbeddedEditor)
            {
                childValueContext.NodeChanged -= OnChildValueContextNodeChanged;
            }

            if (sender == this.childValueContext)
            {
                if (args.Result == EditCompleteType.Saved)
                {
                    object val = childValueContext.Target;

                    if (this.propertyEditorAttribute is IUseOverridenType && (this.propertyEditorAttribute as IUseOverridenType).UseOverridenType)
                    {
                        val = this.propertyEditorAttribute.Convert(this.propertyEditorAttribute.TypeOverride, val);
                    }
                    SetDirty();
                    dma.SetValue(target, val);
                    OnAccessorTargetObjectPropertyChanged();
                }

                // specifically 'cancelled' child blending contexts are removed from their blending parents here
                if (childValueContext.Parent != null)
                    childValueContext.Parent.RemoveOwnedContext(childValueContext);

                this.childValueContext = null;
            }
            else if (sender is ReflectionContextProvider && this.childListContexts.ContainsValue((ReflectionContextProvider)sender))
            {
                // find the key corresponding to this element
                KeyValuePair<int, ReflectionContextProvider> kvp = childListContexts.FirstOrDefault(kv => kv.Value == sender);
                // FirstOrDefault yields a default pair when nothing matches, so this comparison
                // confirms that a real entry was found.
                if (kvp.Value == sender)
                {
                    if (args.Result == EditCompleteType.Saved)
                    {
                        // SetListValue reassigns the whole list through Value, which also marks
                        // the entity dirty and raises change notification.
                        this.SetListValue(kvp.Key, kvp.Value.Target);
                        SetDirty();
                    }
                    else
                    {
                        if (editCancelEvent == EditCancelEvent.RemoveValue)
                            this.RemoveListValue(kvp.Key);
                    }
                    // remove from blending parent
                    if(childListContexts[kvp.Key] != null && childListContexts[kvp.Key].Parent != null)
                        childListContexts[kvp.Key].Parent.RemoveOwnedContext(childListContexts[kvp.Key]);

                    // Dropping the entry lets CreateListItemContext build a fresh context for this
                    // index next time.
                    childListContexts.Remove(kvp.Key);
                    this.editCancelEvent = EditCancelEvent.KeepValue;
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no value context.
        /// </summary>
        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (childValueContext == null)
                return;
            childValueContext.EditComplete(completeType);
        }

        #endregion

        #region ValidationIssues

        /// <summary>
        /// Combines the provider's issues whose ReferenceProperty equals this member's name with
        /// issues from the editor attribute. Editor checks run only while the property is visible,
        /// and they receive the raw member value rather than the converted one.
        /// </summary>
        public ValidationIssue[] ValidationIssues
        {
            get
            {
                List<ValidationIssue> issues = (provider.GetVersionedValidationIssues() ?? new ValidationIssue[0]).
                    Where(vi => vi != null && vi.ReferenceProperty == this.dma.Name).
                    ToList();

                if(this.IsVisible && this.PropertyEditorAttribute != null)
                {
                    // get the validation issues from the property editor attribute
                    ValidationIssue[] editorIssues = this.PropertyEditorAttribute.GetValidationIssues(
                        this.GetValue(),
                        new Flow.Mapping.DataDescription(this.dma.DataType, this.dma.Name) { CanBeNull = true });

                    issues.AddRange(editorIssues ?? new ValidationIssue[0]);
                }
                
                return issues.ToArray();
            }
        }

        #endregion

        #region ReflectionPropertyGenerator Members

        /// <summary>
        /// Called by the root category when a property that this one depends on changes its value.
        /// </summary>
        internal void DependantPropertyChanged()
        {
            this.UpdateVisibleState();
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// For enum targets the target itself is the value.
        /// </summary>
        private object GetValue()
        {
            if (!hasEnumTarget)
                return dma.GetValue(target);
            return this.target;
        }

        #endregion
    }
}

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Represents a property node.
    /// </summary>
    internal sealed class ReflectionPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithHelpKey, IPropertyGeneratorWithHeight, IPropertyGeneratorWithFocus, IMultiEditPropertyGenerator
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionPropertyGenerator"/> class.
        /// </summary>
        /// <param name="provider">The provider that owns this property.</param>
        /// <param name="key">The key.</param>
        /// <param name="dma">The DMA.</param>
        public ReflectionPropertyGenerator(IContextProvider provider, AccessorKey key, DataMemberAccessor dma)
        {
            if (dma == null) throw new ArgumentNullException("dma");
            if (key == null) throw new ArgumentNullException("key");
            if (provider == null) throw new ArgumentNullException("provider");
            // The provider is cast to ReflectionContextProvider below, and its Target and
            // ResetEnumTarget are used later, so any other provider type is rejected up front.
            if (!(provider is ReflectionContextProvider)) throw new ArgumentException("This generator can only be used with reflection context providers.", "provider");

            // Initialize 
            this.provider = (ReflectionContextProvider)provider;
            this.dma = dma;
            this.Key = key;
            this.target = this.provider.Target;
            // When the provider's target is itself an enum value, this node reads and replaces the
            // whole target instead of writing a member through the accessor.
            this.hasEnumTarget = target.GetType().IsEnum;

            // determine sort key
            // If no property classification attribute found in use a sort key of -1 and the property name as the display label
            PropertyClassificationAttribute attr = (this.dma.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]).OfType<PropertyClassificationAttribute>().FirstOrDefault();
            // With no classification attribute the sort key is -1 and the label is the member
            // name. An attribute with an empty OverridePropertyName also falls back to the member
            // name.
            if (attr == null)
            {
                this.SortKey = -1;
                this.DisplayLabel = this.dma.Name;
            }
            else
            {
                this.SortKey = attr.Order;
                this.DisplayLabel = attr.OverridePropertyName;
                if (string.IsNullOrEmpty(this.DisplayLabel)) this.DisplayLabel = this.dma.Name;
            }

            // determine label
            Label = dma.Name;

            // Get HelpKey
            object[] helpKeyAttributes = this.dma.GetCustomAttributes(typeof(Attributes.HelpKeyAttribute), true) ?? new object[0];
            if (helpKeyAttributes.Length != 0)
            {
                // Only the first HelpKeyAttribute is used. The key stays null when that entry is
                // not the expected type.
                Attributes.HelpKeyAttribute signAttr = helpKeyAttributes[0] as Attributes.HelpKeyAttribute;
                if (signAttr != null)
                    this.HelpKey = signAttr.KeyName;
            }

            // Check to see if this property should default to being focused in the property grid
            object[] focusAttributes = this.dma.GetCustomAttributes(typeof(FocusAttribute), true) ?? new object[0];
            if (focusAttributes.Length != 0)
            {
                // Focus depends only on whether the attribute is present. None of its values are
                // read.
                Focused = true;
            }

            // Initialize visibility
            this.hiddenAttributes = (this.dma.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true) ?? new object[0]).OfType<AbstractPropertyHiddenAttribute>().ToArray();

            // Change height if needed
            if (this.PropertyEditorAttribute != null)
                this.Height = this.PropertyEditorAttribute.Height;

            // Visibility has to be computed after hiddenAttributes is set, because
            // UpdateVisibleState reads it. This first call can raise PropertyChanged only if a
            // handler is already attached, which no caller can have done yet.
            this.UpdateVisibleState();
        }
        
        AccessorKey _Key = null;
        /// <summary>
        /// Getter/Setter that holds the key
        /// </summary>
        internal AccessorKey Key
        {
            get { return this._Key; }
            private set { this._Key = value; }
        }

        /// <summary>
        /// Provides access to the underlying DataMemberAccessor.
        /// </summary>
        internal DataMemberAccessor InternalAccessor { get { return this.dma; } }

        private ReflectionContextProvider childValueContext = null;
        private Dictionary<int, ReflectionContextProvider> childListContexts = new Dictionary<int, ReflectionContextProvider>();

        private ReflectionContextProvider provider;
        private DataMemberAccessor dma;
        private object target;
        private AbstractPropertyHiddenAttribute[] hiddenAttributes;
        private PropertyEditorAttribute propertyEditorAttribute;
        private bool isVisible;
        private bool hasEnumTarget = false;

        /// <summary>
        /// Gets the label to display for the node.
        /// </summary>
        /// <value></value>
        public string DisplayLabel { get; private set; }

        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get
            {
                // Determine the label position
                Attributes.PropertyLabelPositionAttribute labelAttribute = (this.dma.GetCustomAttributes(typeof(Attributes.PropertyLabelPositionAttribute), true) ?? new object[0]).OfType<Attributes.PropertyLabelPositionAttribute>().FirstOrDefault();
                return labelAttribute == null ? ContextPropertyNodeLabelPosition.Unspecified : labelAttribute.LabelPosition;
            }
        }

        /// <summary>
        /// Gets the registered property editor attribute for this property.
        /// </summary>
        /// <remarks>
        /// This implementation first checks to see if the
        /// underlying <see cref="DataMemberAccessor"/>
        /// defined a property editor attribute.
        /// 
        /// If no editor is defined on the property 
        /// then <see cref="DefaultEditorRegistry"/>
        /// is check using the type of the property
        /// to find a registered editor.
        /// </remarks>
        internal PropertyEditorAttribute PropertyEditorAttribute
        {
            get
            {
                // The editor attribute is resolved once and cached. A null result from the
                // registry is not cached, so the lookup is repeated until an editor is found.
                if (this.propertyEditorAttribute == null)
                {
                    object[] possibleValueProviderAttributes = this.dma.GetCustomAttributes(typeof(PropertyEditorAttribute), true);
                    // An explicit editor is used only when exactly one PropertyEditorAttribute is
                    // present. With zero or several, the editor is chosen by the member's data
                    // type.
                    if (possibleValueProviderAttributes != null
                        && possibleValueProviderAttributes.Length == 1
                        && possibleValueProviderAttributes[0] is PropertyEditorAttribute)
                        this.propertyEditorAttribute = ((PropertyEditorAttribute)possibleValueProviderAttributes[0]);
                    else
                        this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(this.dma.DataType);
                }

                return this.propertyEditorAttribute;
            }
        }

        /// <summary>
        /// Gets the Value.
        /// </summary>
        /// <value>The Value.</value>
        public object Value
        {
            get
            {
                object result = GetValue();
                // The editor converts the raw member value into its TypeOverride type for display.
                if ( this.PropertyEditorAttribute != null ) // invariant should be true
                    result = propertyEditorAttribute.Convert(propertyEditorAttribute.TypeOverride, result);

                return result;
            }
            set
            {
                // Incoming values go the other way: the editor converts them back to the member's
                // declared type, and ChangeType then coerces them.
                if ( this.PropertyEditorAttribute != null ) // invariant should be true
                    value = propertyEditorAttribute.Convert(dma.DataType, value);

                if (value != null)
                {
                    value = TypeUtilities.ChangeType(value, dma.DataType);
                }

                // For an enum target a value of the same enum type replaces the target through the
                // provider. Any other value is written through the accessor.
                if ( hasEnumTarget && value != null && value.GetType() == target.GetType() ) // invariant should be true
                {
                    target = provider.ResetEnumTarget(value);   // target was enum extension, reset target to new instance of target enum type
                }
                else
                {
                    dma.SetValue(target, value);                // instance field, just write directly to the field with accessor
                }

                // changed on internal datamemberaccessor target object 
                // and nested property
                OnAccessorTargetObjectPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the name of the editor.
        /// </summary>
        /// <value>The name of the editor.</value>
        public string EditorClassName
        {
            get
            {
                PropertyEditorAttribute editor = this.PropertyEditorAttribute;
                if (editor == null) return string.Empty;
                return editor.ClassName;
            }
        }

        /// <summary>
        /// Gets the name of the MVC view of the editor.
        /// </summary>
        /// <value>The name of the MVC view.</value>
        public string MvcViewName
        {
            get
            {
                PropertyEditorAttribute editor = this.PropertyEditorAttribute;
                if (editor == null) return string.Empty;
                return editor.MvcViewName;
            }
        }

        /// <summary>
        /// Gets the editors data.
        /// </summary>
        /// <value>The editors data.</value>
        public IDictionary<string, object> EditorData
        {
            get
            {
                PropertyEditorDataProviderAttribute provider = this.PropertyEditorAttribute as PropertyEditorDataProviderAttribute;
                if (provider == null) return new Dictionary<string, object>();
                // The accessor's Target is cast to MemberInformation, so this property assumes the
                // accessor wraps one.
                return provider.GetEditorData(target, (MemberInformation)this.dma.Target);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                // Setting the same value does nothing, so PropertyChanged fires only on a real
                // change.
                if (this.isVisible == value) return;

                this.isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a list.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is list; otherwise, <c>false</c>.
        /// </value>
        public bool IsList
        {
            get
            {
                // This reads the cached field, not the property. It stays false until
                // PropertyEditorAttribute has been read once, although the constructor reads it
                // whenever it checks Height.
                return this.propertyEditorAttribute is ArrayTypeEditorAttribute;
            }
        }

        /// <summary>
        /// Updates the state of the visible.
        /// </summary>
        internal void UpdateVisibleState()
        {
            // A member that cannot be both read and written is always hidden, whatever its hidden
            // attributes say.
            if (this.dma == null || !this.dma.CanRead || !this.dma.CanWrite)
            {
                this.IsVisible = false;
            }
            else if (ArrayUtilities.IsEmpty(this.hiddenAttributes))
            {
                this.IsVisible = true;
            }
            else
            {
                foreach (AbstractPropertyHiddenAttribute attr in this.hiddenAttributes)
                {
                    // Any single hidden attribute that reports true hides the property. The
                    // property is visible only when none of them do.
                    if (attr.IsHidden(this.target, dma.Target))
                    {
                        this.IsVisible = false;
                        return;
                    }
                }

                this.IsVisible = true;
            }
        }

        /// <summary>
        /// Gets the list value at index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public object GetListValue(int index)
        {
            IList list = CheckListProperty();
            return list[index];
        }

        /// <summary>
        /// Sets the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetListValue(int index, object value)
        {
            IList list = CheckListProperty();
            list[index] = value;
            // Assigning the list back to Value runs the editor conversion and the change
            // notification, even though the list was changed in place.
            this.Value = list;
        }

        /// <summary>
        /// Adds the list value.
        /// </summary>
        /// <returns>The index of the new item.</returns>
        public int AddListValue(string itemType)
        {
            // createIfNull lets an add on a null property first create an empty array or List<T>.
            IList list = CheckListProperty(true);
            return InsertListValue(list.Count, itemType);
        }

        /// <summary>
        /// Inserts the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="itemType">Name of an entry in KnownTypes</param>
        /// <returns>The index of the value.</returns>
        public int InsertListValue(int index, string itemType)
        {
            IList list = CheckListProperty(true);

            // Open item editors from index onward are cancelled because their indexes shift after
            // the insert. childListContexts is keyed by index, and a stale key would point at the
            // wrong item.
            for (int i = index; i < list.Count; i++)
            {
                this.CompleteListItemContext(i, EditCompleteType.Canceled);
            }

            Type objectElementType = null;
            // When a type label is given, the element type comes from the accessor's known types
            // that match it by label. An unknown label leaves the type null, which throws below.
            if (!string.IsNullOrEmpty(itemType) && itemType.Trim().Length > 0)
            {
                // find an entry in KnownTypes with the label we are looking for
                var knownType = (dma.KnownTypeAttributes ?? new PropertyGridKnownTypeAttribute[0])
                    .FirstOrDefault(a => a.Label == itemType);
                if(knownType != null)
                {
                    objectElementType = TypeUtilities.FindTypeByFullName(knownType.TypeName, throwOnNoMatch: true);
                }
            }
            else
            {
                objectElementType = ArrayUtilities.GetListElementType(list.GetType());
            }

            if (objectElementType == null) throw new InvalidOperationException("Could not determine array item type.");

            // The element type needs a public parameterless constructor. A type without one makes
            // CreateInstance throw.
            object value = Activator.CreateInstance(objectElementType);

            // The new item is marked so that cancelling its editor removes the item again.
            // OnChildProviderEditCompleted resets this to KeepValue afterwards.
            this.editCancelEvent = EditCancelEvent.RemoveValue;

            // Arrays cannot grow, so the item is inserted into a copy and that copy becomes the
            // new Value. Example: a 3-element array with an insert at 1 becomes a 4-element array
            // with the new item at index 1.
            if (list.GetType().IsArray)
            {
                Array array = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
                list.CopyTo(array, 0);
                array = ArrayUtilities.InsertItem(array, index, value);
                this.Value = array;
                return index;
            }
            else
            {
                list.Insert(index, value);
                this.Value = list;
                return index;
            }
        }

        /// <summary>
        /// Removes the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveListValue(int index)
        {
            IList list = CheckListProperty();
            
            // Determine list item type
            Type objectElementType = ArrayUtilities.GetListElementType(list.GetType());
            // Editors at index and above are cancelled before removal, because their keys would no
            // longer match their items.
            for (int i = index; i < list.Count; i++)
            {
                this.CompleteListItemContext(i, EditCompleteType.Canceled);
            }

            if (list.GetType().IsArray)
            {
                // The new array is one shorter. Items before index are copied as they are, and the
                // rest move down by one. Example: removing index 1 of [a,b,c] gives [a,c].
                Array newArray = Array.CreateInstance(list.GetType().GetElementType(), list.Count - 1);
                for (int i = 0; i < index; i++)
                    newArray.SetValue(list[i], i);
                for (int i = index; i < newArray.Length; i++)
                    newArray.SetValue(list[i + 1], i);
                this.Value = newArray;
            }
            else
            {
                list.RemoveAt(index);
                this.Value = list;
            }
        }

        /// <summary>
        /// Moves an entry up.
        /// </summary>
        /// <param name="index">The index to move.</param>
        /// <returns>The new index or -1 if it could not be moved.</returns>
        public int MoveListItemUp(int index)
        {
            IList list = CheckListProperty();
            
            // Index 0 cannot move up. Out-of-range indexes are not checked here.
            if (!(index > 0)) return -1;

            // Both swapped positions have their open editors cancelled so that index-keyed
            // contexts do not follow the wrong item.
            this.CompleteListItemContext(index - 1, EditCompleteType.Canceled);
            this.CompleteListItemContext(index, EditCompleteType.Canceled);

            object prevItem = list[index];
            list[index] = list[index - 1];
            list[index - 1] = prevItem;
            this.Value = list;

            return index - 1;
        }

        /// <summary>
        /// Moves an entry down.
        /// </summary>
        /// <param name="index">The index to move.</param>
        /// <returns>The new index or -1 if it could not be moved.</returns>
        public int MoveListItemDown(int index)
        {
            IList list = CheckListProperty();
            // The last item, or any index past it, cannot move down and returns -1.
            if (!(index < list.Count - 1)) return -1;
            this.CompleteListItemContext(index, EditCompleteType.Canceled);
            this.CompleteListItemContext(index + 1, EditCompleteType.Canceled);

            object tmp = list[index];
            list[index] = list[index + 1];
            list[index + 1] = tmp;
            this.Value = list;

            return index + 1;
        }

        /// <summary>
        /// Create a context provider for an item in a list.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="index">The index.</param>
        /// <returns>The new context provider.</returns>
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            // One context is kept per index. A repeated call returns the existing one until its
            // edit completes.
            if (childListContexts.ContainsKey(index)) return childListContexts[index];

            object val = GetListValue(index);
            if (val == null) throw new InvalidOperationException("Cannot create context with null value.");

            IParentContextTargetAware parentAware = val as IParentContextTargetAware;
            if (parentAware != null)
            {
                // The item is given the owning object as its parent before its own context is
                // built.
                parentAware.SetParent(target);
            }

            ReflectionContextProvider result = new ReflectionContextProvider(val);
            // When the child edit completes, the handler writes back or removes the item and drops
            // this index entry.
            result.AfterEditComplete += new ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);
            this.childListContexts[index] = result;
            return result;
        }

        /// <summary>
        /// Completes the edit on a context provider created using CreateListItemContext.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="completeType">Complete type.</param>
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            if (childListContexts.ContainsKey(index)) childListContexts[index].EditComplete(completeType);
        }

        /// <summary>
        /// Throws an exception if the current property is not a list.
        /// </summary>
        /// <returns></returns>
        private IList CheckListProperty()
        {
            return CheckListProperty(false);
        }

        /// <summary>
        /// Throws an exception if the current property is not a list.
        /// </summary>
        /// <returns></returns>
        private IList CheckListProperty(bool createIfNull)
        {
            if (!this.IsList) throw new InvalidOperationException("Current property is not a list.");

            // Reading through Value means the list passed the editor conversion, so with a type
            // override the list may not be the member's own instance.
            object rawValue = this.Value;

            // If we need to create an instance
            if (rawValue == null && createIfNull)
            {
                // Determine list item type
                Type objectElementType = ArrayUtilities.GetListElementType(dma.DataType);

                // An editor that asks to use the overridden type sets the element type of the new
                // list.
                if (this.propertyEditorAttribute is TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType &&
                    ((TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType)this.propertyEditorAttribute).UseOverridenType)
                        objectElementType = propertyEditorAttribute.TypeOverride;

                // Determine list type
                if (dma.DataType.IsArray)
                { // Handle arrays
                    Array tempArray = Array.CreateInstance(objectElementType, 0);
                    rawValue = tempArray;
                    Value = tempArray;
                }
                else
                { // Handle generics
                    Type listType = typeof(List<>).MakeGenericType(new Type[] { objectElementType });
                    // A list is created only when the member is exactly List<T> of the element
                    // type. Any other list type stays null and fails the IList check below.
                    if (listType == dma.DataType)
                    {
                        this.Value = rawValue = Activator.CreateInstance(listType);
                    }
                }
            }

            IList result = rawValue as IList;
            if (result == null) throw new InvalidOperationException("Property is not a list.");

            return result;
        }

        /// <summary>
        /// <para>Completes a pending edit on the value and all sub-contexts.</para>
        /// </summary>
        /// <param name="completeType"></param>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            this.CompleteValueContext(completeType);

            // The keys are copied first because completing an edit removes entries from
            // childListContexts through the completion handler.
            foreach (int index in this.childListContexts.Keys.ToArray())
                this.CompleteListItemContext(index, completeType);
        }


        private EditCancelEvent editCancelEvent = EditCancelEvent.KeepValue;
        private enum EditCancelEvent
        {
            RemoveValue,
            KeepValue
        }

        public void Submit()
        {
            if (childValueContext != null)
                childValueContext.Submit();
            foreach (IContextProvider provider in childListContexts.Values)
            {
                // Entries are skipped when null. No list context is removed here, only submitted.
                if (provider == null) continue;
                provider.Submit();
            }
        }

        #region ICategoryGenerator Members

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public ICategoryGenerator Parent 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets the sort key.
        /// </summary>
        /// <value>The sort key.</value>
        public int SortKey { get; private set; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; private set; }

        /// <summary>
        /// Gets the help key.
        /// </summary>
        /// <value>The help key.</value>
        public string HelpKey { get; set; }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnAccessorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible") OnPropertyChanged("IsVisible");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region IPropertyGeneratorWithHeight Members

        /// <summary>
        /// Gets the height or NULL it the height is automatic.
        /// </summary>
        /// <value></value>
        public double? Height { get; private set; }

        #endregion
        #region IPropertyGeneratorWithFocus Members
        
        /// <summary>
        /// Returns whether the Property should be focused in the property grid.
        /// </summary>
        public bool Focused { get; set; }

        #endregion
        #region IPropertyGeneratorWithRefresh Members

        public event PropertyGeneratorEventHandler ValueChanged;

        private void OnAccessorTargetObjectPropertyChanged()
        {
            // Targets that implement INotifyPropertyChanged are expected to report changes
            // themselves, so ValueChanged is raised only for the others.
            if (this.ValueChanged != null && !(this.target is INotifyPropertyChanged))
                this.ValueChanged(this, new PropertyGeneratorEventArgs(this));
        }

        #endregion
        #region IValueContextProviderFactory Members

        /// <summary>
        /// Creates the context that this value belongs to.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // Only one value context exists at a time. It is reused until its edit completes,
            // which clears it.
            if (this.childValueContext != null) return this.childValueContext;

            // Handle deferred instantiation of rules
            object value = this.dma.GetValue(this.target);
            // A null member is filled with a new default instance before editing. Interfaces,
            // abstract types and construction failures all surface as BusinessRuleException.
            if (value == null)
            {
                try
                {
                    if (this.dma.DataType.IsInterface) throw new BusinessRuleException(string.Format("Could not create instance of type '{0}' because it is an interface.", dma.DataType.Name));
                    if (this.dma.DataType.IsAbstract) throw new BusinessRuleException(string.Format("Could not create instance of type '{0}' because it is an abstract type.", dma.DataType.Name));

                    this.dma.SetValue(this.target, value = Activator.CreateInstance(this.dma.DataType));
                    OnAccessorTargetObjectPropertyChanged();
                }
                catch (BusinessRuleException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new BusinessRuleException("Could not create default value for property.", ex);
                }
            }

            if (this.propertyEditorAttribute is TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType &&
                ((TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType)this.propertyEditorAttribute).UseOverridenType)
            {
                value = propertyEditorAttribute.Convert(propertyEditorAttribute.TypeOverride, value);
            }

            IParentContextTargetAware parentAware = value as IParentContextTargetAware;
            if (parentAware != null)
            {
                parentAware.SetParent(this.target);
            }

            this.childValueContext = new ReflectionContextProvider(value);
            this.childValueContext.AfterEditComplete += new ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);
            return this.childValueContext;
        }

        /// <summary>
        /// Called when [child edit completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ContextProviderEditCompleteEventArgs"/> instance containing the event data.</param>
        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null) return;
            // The handler unsubscribes itself, so each child context reports completion only once.
            sender.AfterEditComplete -= new ContextProviderEditCompleteEventHandler(OnChildProviderEditCompleted);

            // If it is from the main property context control
            if (sender == this.childValueContext)
            {
                // Only save if it was saved
                if (args.Result == EditCompleteType.Saved)
                {
                    object val = this.childValueContext.Target;

                    if (this.propertyEditorAttribute is TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType &&
                        ((TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType)this.propertyEditorAttribute).UseOverridenType)
                    {
                        val = propertyEditorAttribute.Convert(propertyEditorAttribute.TypeOverride, val);
                    }

                    this.dma.SetValue(this.target, val);
                    OnAccessorTargetObjectPropertyChanged();
                }
                this.childValueContext = null;
            }
            // If it is from a list property context control
            else if (sender is ReflectionContextProvider && this.childListContexts.ContainsValue((ReflectionContextProvider)sender))
            {
                var kvp = this.childListContexts.FirstOrDefault(pair => (object)pair.Value == (object)sender);
                // The second identity check guards against FirstOrDefault returning the default
                // pair when no entry matched.
                if ((object)kvp.Value == (object)sender)
                {
                    if (args.Result == EditCompleteType.Saved)
                        this.SetListValue(kvp.Key, kvp.Value.Target);
                    else if (this.editCancelEvent == EditCancelEvent.RemoveValue)
                        this.RemoveListValue(kvp.Key);
                    // The entry is removed after RemoveListValue, which itself cancels contexts at
                    // and above this index.
                    this.childListContexts.Remove(kvp.Key);
                    editCancelEvent = EditCancelEvent.KeepValue;
                }
            }
        }

        /// <summary>
        /// Completes the currently pending edit, if any, for this property
        /// </summary>
        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (this.childValueContext == null) return;
            this.childValueContext.EditComplete(completeType);
        }

        /// <summary>
        /// Gets the validation issues for this node.
        /// </summary>
        /// <value>The validation issues.</value>
        public ValidationIssue[] ValidationIssues 
        {
            get
            {
                ValidationIssue[] parentIssues = this.provider.GetVersionedValidationIssues();

                List<ValidationIssue> issuesList = (parentIssues ?? new ValidationIssue[0]).Where(vi => vi != null && vi.ReferenceProperty == this.dma.Name).ToList();

                // Editor validation runs only for visible properties. Issues from the provider
                // that are matched by member name are always included.
                if (this.IsVisible)
                {
                    // Check this attribute
                    ValidationIssue[] attrIssues = this.PropertyEditorAttribute.GetValidationIssues(this.GetValue(), new DataDescription(this.dma.DataType, this.dma.Name) { CanBeNull = true });
                    issuesList.AddRange(attrIssues ?? new ValidationIssue[0]);
                }
                return issuesList.ToArray();
            }
        }

        #endregion

        internal void DependantPropertyChanged()
        {
            this.UpdateVisibleState();
        }

        private object GetValue()
        {
            return hasEnumTarget ? target : dma.GetValue(target);
        }

        public bool SupportsMultiEdit
        {
            get {

                if(dma == null) return false;
                // Any IgnoreInMultiEditAttribute on the member, inherited ones included, excludes
                // it from multi-edit.
                var ignoreMultiedit = dma
                    .GetCustomAttributes(true)
                    .OfType<IgnoreInMultiEditAttribute>()
                    .FirstOrDefault();

                if(ignoreMultiedit != null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}

/*
 * Exposes one named property of a DynamicObject as an editable property-grid node, reading and
 * writing its value through the owning DynamicObjectRootCategoryGenerator by data name. The
 * constructor picks a PropertyEditorAttribute from the DataDescription: an explicit editor, a
 * registry lookup for QuameVex types, or a fixed editor for defined, enum and list types. That
 * choice then decides list behaviour, value conversions, editor data and height. List operations
 * fetch the current list, change a copy or the list itself, and write it back through the Value
 * setter, which stores the value and raises ValueChanged. Nested values are edited through child
 * context providers that are cached per property or per list index and folded back into the root
 * when their edit completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal class DynamicObjectPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
    {
        /// <summary>
        /// Owner that holds the target DynamicObject; every read and write of this property goes
        /// through its GetValue/SetValue keyed by data.Name.
        /// </summary>
        private DynamicObjectRootCategoryGenerator rootGenerator;
        private DataDescription data;
        /// <summary>
        /// Context for editing the whole value as a nested object; created lazily by
        /// CreateValueContext and set back to null once its edit completes.
        /// </summary>
        private IContextProvider childValueContext;
        /// <summary>
        /// Contexts for editing single list items, keyed by list index; an entry is removed when
        /// that item's edit completes, so a later request for the same index builds a fresh
        /// context.
        /// </summary>
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
        private PropertyEditorAttribute propertyEditorAttribute;
        /// <summary>
        /// Set when the native type is abstract, the registry gave a complex-type editor and no
        /// value is stored; while set, Value returns a fixed message and the editor is read-only.
        /// It is cleared once a non-null value is set.
        /// </summary>
        private bool isAbstractNull;

        public DynamicObjectPropertyGenerator(DynamicObjectRootCategoryGenerator rootGenerator, DataDescription data, string label)
        {
            if (rootGenerator == null)
                throw new ArgumentNullException("rootGenerator");
            if (data == null)
                throw new ArgumentNullException("data");

            this.rootGenerator = rootGenerator;
            this.data = data;
            // DisplayLabel is what the user sees and falls back to the data name, while Label
            // stays the data name because generator paths are built and matched on Label.
            this.DisplayLabel = label ?? data.Name;
            this.Label = data.Name;

            // Branches are tested in order: an explicit editor on the description wins, and a list
            // of a defined type takes the link-array editor before the enum and complex-type
            // checks are reached.
            if (data.EditorAttribute != null)
                this.propertyEditorAttribute = data.EditorAttribute;
            else if (data.Type is QuameVex)
            {
                Type nativeType = ((QuameVex)data.Type).ToNativeType();
                if (nativeType != null)
                {
                    // The registry is asked for the shape the value really has: a list becomes an
                    // array type (int to int[]), and a nullable primitive becomes Nullable<T> (int
                    // to int?).
                    if (data.IsList)
                        nativeType = nativeType.MakeArrayType();
                    else if (DataUtilities.IsPrimitiveType(nativeType) && data.CanBeNull)
                        nativeType = typeof(Nullable<>).MakeGenericType(nativeType);

                    this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(nativeType);

                    // The stored value is read here, so the root must already expose its target
                    // while generators are being built.
                    bool isAbstract = nativeType.IsAbstract;
                    bool isComplexTypeEditor = (this.propertyEditorAttribute is ComplexTypeEditorAttribute);
                    bool isNull = (this.rootGenerator.GetValue(this.data.Name) == null);
                    if (isComplexTypeEditor && isAbstract && isNull)
                    {
                        // An abstract type cannot be instantiated for editing, so with no stored
                        // value a read-only editor is shown instead of the complex-type editor.
                        this.propertyEditorAttribute = new ReadonlyEditorAttribute();
                        this.isAbstractNull = true;
                    }
                }
            }
            else if (data.Type is DecisionsDefinedType && data.IsList)
            {
                this.propertyEditorAttribute = new LinkArrayEditorAttribute();
            }
            else if (data.Type is DecisionsEnumType)
            {
                this.propertyEditorAttribute = new EnumEditorAttribute();
            }
            else if (data.Type is DecisionsDefinedType)
            {
                this.propertyEditorAttribute = new ComplexTypeEditorAttribute(); 
            }
            else throw new InvalidOperationException("Unknown property type: '" + data.Name + "' (type: " + data.Type + ").");
        }

        internal DataDescription Data { get { return this.data; } }

        public string DisplayLabel { get; private set; }
        public ContextPropertyNodeLabelPosition DisplayLabelPosition { get { return ContextPropertyNodeLabelPosition.Unspecified; } }
        internal PropertyEditorAttribute PropertyEditorAttribute { get { return this.propertyEditorAttribute; } }
        public object Value
        {
            // The getter converts the stored value into the form the chosen editor expects; the
            // setter below undoes this before storing.
            get
            {
                if (isAbstractNull)
                    return "no editable properties";

                var value = this.rootGenerator.GetValue(this.data.Name);
                // IsList here follows the editor, not data.IsList. The stored value may be any
                // enumerable or null; its items are copied into a new array typed by
                // DataUtilities.GetNativeType, so null gives an empty array and a three-item list
                // a length-3 array.
                if (this.IsList && this.data.Type is DecisionsDefinedType)
                {
                    List<object> items = new List<object>();
                    IEnumerable values = value as IEnumerable;
                    if (values != null)
                    {
                        foreach (object item in values)
                        {
                            items.Add(item);
                        }
                    }
                    Array nativeArray = Array.CreateInstance(DataUtilities.GetNativeType(this.data.Type), items.Count);
                    if (nativeArray.Length > 0)
                        items.ToArray().CopyTo(nativeArray, 0);
                    value = nativeArray;
                }
                else if (this.data.Type is DecisionsDefinedType && !(value is DynamicObject))
                {
                    if (this.data.Type is DecisionsEnumType)
                        value = this.propertyEditorAttribute.Convert(typeof(string), value);
                    else
                        value = SelveNo.ConvertType(value, (DecisionsDefinedType)this.data.Type);
                }
                else if (this.data.Type is QuameVex && propertyEditorAttribute != null)
                {
                    // QuameVex values are converted to the editor's TypeOverride.
                    value = propertyEditorAttribute.Convert(propertyEditorAttribute.TypeOverride, value);
                }
                return value;
            }
            set
            {
                // QuameVex values are converted back to the native type, or to its array type for
                // lists (string to string[]), and enum values to the enum's native type; other
                // values are stored as given.
                if (this.data.Type is QuameVex && propertyEditorAttribute != null)
                {
                    Type arrayType = ((QuameVex)this.data.Type).ToNativeType();
                    if (arrayType != null && this.data.IsList)
                        arrayType = arrayType.MakeArrayType();
                    if (arrayType != null)
                    {
                        value = propertyEditorAttribute.Convert(arrayType, value);
                    }
                }
                else if (this.data.Type is DecisionsEnumType)
                {
                    value = propertyEditorAttribute.Convert(this.data.Type.GetNativeType(), value);
                }
                // The value is stored before ValueChanged is raised, so listeners read the new
                // value; a non-null value also ends the abstract-null state so the getter stops
                // returning the fixed message.
                this.rootGenerator.SetValue(this.data.Name, value);
                if (value != null)
                    this.isAbstractNull = false;
                OnPropertyGeneratorValueChanged();
            }
        }
        /// <summary>
        /// Applies the getter's single-value conversions to a given value, without the
        /// list-to-array handling.
        /// </summary>
        private object ConvertForGet(object value)
        {
            if (this.data.Type is DecisionsDefinedType && !(value is DynamicObject))
                value = SelveNo.ConvertType(value, (DecisionsDefinedType)this.data.Type);
            else if (this.data.Type is QuameVex && propertyEditorAttribute != null)
                value = propertyEditorAttribute.Convert(propertyEditorAttribute.TypeOverride, value);
            return value;
        }
        /// <summary>
        /// Both return an empty string when no editor was chosen.
        /// </summary>
        public string EditorClassName { get { return this.propertyEditorAttribute != null ? this.propertyEditorAttribute.ClassName : String.Empty; } }
        public string MvcViewName { get { return this.propertyEditorAttribute != null ? this.propertyEditorAttribute.MvcViewName : String.Empty; } }
        public IDictionary<string, object> EditorData
        {
            // A data-provider editor on a QuameVex property receives member information with the
            // data name and type, where a list is described by its array type; other properties go
            // to the fallback branch.
            get
            {
                PropertyEditorDataProviderAttribute dataProvider = this.propertyEditorAttribute as PropertyEditorDataProviderAttribute;
                if (dataProvider != null && this.data.Type is QuameVex)
                {
                    QuameVex nativeMemberType = this.data.Type as QuameVex;
                    MemberInformation memberInfo = new MemberInformation();
                    memberInfo.MemberName = this.data.Name;
                    memberInfo.MemberType = nativeMemberType;
                    if (this.data.IsList && memberInfo.MemberType != null)
                        memberInfo.MemberType = new QuameVex(nativeMemberType.ToNativeType()?.MakeArrayType());
                    return dataProvider.GetEditorData(this.rootGenerator.Target, memberInfo);
                }
                else
                {
                    // Enum properties are described by their native type and other properties pass
                    // null member information; any exception in this branch yields an empty
                    // dictionary.
                    try
                    {
                        if (this.data.Type is DecisionsEnumType)
                        {
                            MemberInformation memberInfo = new MemberInformation();
                            memberInfo.MemberName = this.data.Name;
                            memberInfo.MemberType = new QuameVex(this.data.Type.GetNativeType());
                            return dataProvider.GetEditorData(this.rootGenerator.Target, memberInfo);
                        }
                        return dataProvider.GetEditorData(this.rootGenerator.Target, null);
                    }
                    catch
                    {
                        return new Dictionary<string, object>();
                    }
                }
            }
        }
        public bool IsVisible { get { return true; } }
        /// <summary>
        /// Only an ArrayTypeEditorAttribute makes the property a list, whatever data.IsList says.
        /// </summary>
        public bool IsList { get { return this.propertyEditorAttribute is ArrayTypeEditorAttribute; } }
        public object GetListValue(int index)
        {
            var list = this.CheckListProperty();
            return list[index];
        }
        /// <summary>
        /// The list is changed in place but still written back through Value, so the setter's
        /// conversion, the storage and ValueChanged all happen.
        /// </summary>
        public void SetListValue(int index, object value)
        {
            var list = this.CheckListProperty();
            list[index] = value;
            this.Value = list;
        }
        /// <summary>
        /// Appends by inserting at index Count: on a two-item list the new item goes to index 2 and
        /// 2 is returned.
        /// </summary>
        public int AddListValue(string itemType)
        {
            var list = this.CheckListProperty();
            return this.InsertListValue(list.Count, itemType);
        }
        /// <summary>
        /// The new item is built from the editor's TypeOverride when the editor asks for the
        /// overridden type, otherwise from the property's data type; the index asked for is
        /// returned unchanged.
        /// </summary>
        public int InsertListValue(int index, string itemType)
        {
            var list = this.CheckListProperty();
            object newItem = null;
            if (this.PropertyEditorAttribute is IUseOverridenType && (this.PropertyEditorAttribute as IUseOverridenType).UseOverridenType)
                newItem = DataUtilities.CreateInstance(new QuameVex(this.PropertyEditorAttribute.TypeOverride), false);
            else
            {
                Type elementType = ArrayUtilities.GetListElementType(list.GetType());
                newItem = DataUtilities.CreateInstance(this.data.Type, false);
            }

            // Arrays cannot grow, so the items are copied into an array of the same element type
            // and ArrayUtilities.InsertItem builds the enlarged one; other lists are changed in
            // place. Either result is written back through Value.
            if (list.GetType().IsArray)
            {
                Array array = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
                list.CopyTo(array, 0);
                Array updatedArray = ArrayUtilities.InsertItem(array, index, newItem);
                this.Value = updatedArray;
            }
            else
            {
                list.Insert(index, newItem);
                this.Value = list;
            }

            return index;
        }
        public void RemoveListValue(int index)
        {
            var list = this.CheckListProperty();
            Type arrayElementType = ArrayUtilities.GetListElementType(list.GetType());
            // An array is rebuilt one shorter: items before index keep their place and later ones
            // shift down by one, so removing index 1 from [a, b, c] gives [a, c]. Other lists use
            // RemoveAt.
            if (list.GetType().IsArray)
            {
                Array array = Array.CreateInstance(arrayElementType, list.Count - 1);

                for (int i = 0; i < index; i++)
                    array.SetValue(list[i], i);
                for (int i = index; i < array.Length; i++)
                    array.SetValue(list[i + 1], i);

                this.Value = array;
            }
            else
            {
                list.RemoveAt(index);
                this.Value = list;
            }
        }
        /// <summary>
        /// Swaps the item with its predecessor and returns its new index (2 becomes 1), or -1 when
        /// the item is already first and nothing changes.
        /// </summary>
        public int MoveListItemUp(int index)
        {
            var list = this.CheckListProperty();
            if (index <= 0) return -1;

            object other = list[index];
            list[index] = list[index - 1];
            list[index - 1] = other;
            this.Value = list;
            return index - 1;
        }
        /// <summary>
        /// Swaps the item with its successor and returns its new index, or -1 when the item is
        /// already last; on a three-item list index 2 returns -1.
        /// </summary>
        public int MoveListItemDown(int index)
        {
            var list = this.CheckListProperty();
            if (index >= (list.Count - 1)) return -1;

            object other = list[index];
            list[index] = list[index + 1];
            list[index + 1] = other;
            this.Value = list;
            return index + 1;
        }
        /// <summary>
        /// A cached context for this index is returned as is. Otherwise the item is wrapped in a
        /// DynamicObjectContextProvider or a ReflectionContextProvider, its completion is hooked so
        /// the edit is written back, and it is registered as owned by parent and cached. A null
        /// item throws.
        /// </summary>
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            if (this.childListContexts.ContainsKey(index))
                return this.childListContexts[index];

            object item = this.GetListValue(index);
            if (item == null) throw new InvalidOperationException("Cannot create context with null value.");

            if (item is DynamicObject)
            {
                DynamicObjectContextProvider provider = new DynamicObjectContextProvider((DynamicObject)item);
                provider.AfterEditComplete += this.OnChildProviderEditCompleted;
                parent.AddOwnedContext(provider);
                provider.Parent = parent;
                this.childListContexts[index] = provider;
                return provider;
            }
            else
            {
                ReflectionContextProvider provider = new ReflectionContextProvider(item);
                provider.AfterEditComplete += this.OnChildProviderEditCompleted;
                parent.AddOwnedContext(provider);
                provider.Parent = parent;
                this.childListContexts[index] = provider;
                return provider;
            }
        }
        /// <summary>
        /// Indexes with no open context are ignored.
        /// </summary>
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            if (this.childListContexts.ContainsKey(index))
                this.childListContexts[index].EditComplete(completeType);
        }
        /// <summary>
        /// Returns the stored list after making sure its element type matches what new items will
        /// be. A missing list, or one with another element type, is replaced by an empty array of
        /// TypeOverride when the editor uses the overridden type, else by a new list instance from
        /// the data type; any items it held are dropped.
        /// </summary>
        private IList CheckListProperty()
        {
            if (!this.IsList) throw new InvalidOperationException("Current property is not a list.");

            IList list = this.Value as IList;
            if (this.propertyEditorAttribute is IUseOverridenType && (this.propertyEditorAttribute as IUseOverridenType).UseOverridenType)
            {
                if (list == null || !list.GetType().GetElementType().Equals(this.propertyEditorAttribute.TypeOverride))
                {
                    Array updatedList = Array.CreateInstance(this.propertyEditorAttribute.TypeOverride, 0);
                    list = updatedList;
                    this.Value = updatedList;
                }
            }
            else
            {
                if (list == null || !list.GetType().GetElementType().Equals(DataUtilities.GetNativeType(Data.Type)))
                {
                    this.Value = DataUtilities.CreateInstance(this.data.Type, true);
                    list = this.Value as IList;
                }
            }


            if (list == null) throw new InvalidOperationException("Property is not a list.");

            return list;
        }

        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            this.CompleteValueContext(completeType);
            int[] listContextKeys = this.childListContexts.Keys.ToArray();
            foreach (int key in listContextKeys)
                this.CompleteListItemContext(key, completeType);
        }

        /// <summary>
        /// Forwards Submit to the open value context and to every open list-item context.
        /// </summary>
        public void Submit()
        {
            if (this.childValueContext != null)
                this.childValueContext.Submit();

            foreach (IContextProvider provider in this.childListContexts.Values)
                if (provider != null)
                    provider.Submit();
        }

        public ICategoryGenerator Parent { get; set; }
        public int SortKey { get; internal set; }
        public string Label { get; private set; }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyGeneratorEventHandler ValueChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnPropertyGeneratorValueChanged()
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, new PropertyGeneratorEventArgs(this));
        }
        #endregion

        /// <summary>
        /// Reuses the open value context. Otherwise a null stored value is first replaced by a new
        /// instance of the data type and stored, so the nested editor always has an object to work
        /// on.
        /// </summary>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            if (childValueContext != null)
                return childValueContext;

            object value = this.rootGenerator.GetValue(this.data.Name);
            if (value == null)
                this.rootGenerator.SetValue(this.data.Name, value = DataUtilities.CreateInstance(this.data.Type, this.data.IsList));
            if (value == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            // DynamicObject values get a DynamicObjectContextProvider and all others a
            // ReflectionContextProvider, the two kinds GetValueFromContext can read back.
            if (value is DynamicObject)
                childValueContext = new DynamicObjectContextProvider((DynamicObject)value);
            else
                childValueContext = new ReflectionContextProvider(value);
            childValueContext.AfterEditComplete += this.OnChildProviderEditCompleted;
            parent.AddOwnedContext(childValueContext);
            return childValueContext;
        }

        /// <summary>
        /// Runs once per child context: it unsubscribes, detaches the child from its parent and
        /// writes the edited target back whatever the completion result. The value context goes
        /// into the root followed by ValueChanged; a list-item context goes through SetListValue at
        /// its cached index and its cache entry is dropped.
        /// </summary>
        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null) return;
            sender.AfterEditComplete -= this.OnChildProviderEditCompleted;

            if (sender.Parent != null)
                sender.Parent.RemoveOwnedContext(sender);

            if (sender == this.childValueContext)
            {
                this.rootGenerator.SetValue(this.data.Name, this.GetValueFromContext(this.childValueContext));
                OnPropertyGeneratorValueChanged();
                this.childValueContext = null;
            }
            else if (this.childListContexts.ContainsValue(sender))
            {
                // FirstOrDefault yields a default pair when nothing matches, so the comparison
                // confirms a real match before writing back.
                var childPair = this.childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
                if (childPair.Value == sender)
                {
                    this.SetListValue(childPair.Key, this.GetValueFromContext(childPair.Value));
                    this.childListContexts.Remove(childPair.Key);
                }
            }
        }
        /// <summary>
        /// Reads the edited object back from the two provider kinds created in this class; any
        /// other kind throws.
        /// </summary>
        private object GetValueFromContext(IContextProvider provider)
        {
            if (provider is ReflectionContextProvider)
                return ((ReflectionContextProvider)provider).Target;
            else if (provider is DynamicObjectContextProvider)
                return ((DynamicObjectContextProvider)provider).Target;
            throw new InvalidOperationException("Unknown context provider type.");
        }
        public void CompleteValueContext(EditCompleteType completeType)
        {
            if (childValueContext == null) return;
            childValueContext.EditComplete(completeType);
        }

        public ValidationIssue[] ValidationIssues
        {
            // Object rules and editor checks run only when a value is stored, while versioned
            // issues from the root's provider are always added. Only non-null issues whose
            // ReferenceProperty equals the data name are returned.
            get
            {
                var propertyValue = this.rootGenerator.GetValue(this.data.Name);
                var validationIssues = new List<ValidationIssue>();
                if(propertyValue != null)
                {
                    // The rules run on the converted Value, while the editor check receives the
                    // raw stored value together with the description.
                    ValidationIssue[] nullCheckIssues = ValidationEngine.RunRulesOnObject(this.Value);
                    validationIssues.AddRange(nullCheckIssues ?? new ValidationIssue[0]);
                    if (this.PropertyEditorAttribute != null) 
                    {
                        var additionalIssues = this.PropertyEditorAttribute.GetValidationIssues(propertyValue, this.data);
                        validationIssues.AddRange(additionalIssues ?? new ValidationIssue[0]);
                    }
                }
                validationIssues.AddRange(rootGenerator.provider.GetVersionedValidationIssues());
                return validationIssues.Where(vi => vi != null && vi.ReferenceProperty == this.data.Name).ToArray();
            }
        }

        /// <summary>
        /// Null when no editor was chosen.
        /// </summary>
        public double? Height { get { return this.PropertyEditorAttribute?.Height; }} 
    }
}

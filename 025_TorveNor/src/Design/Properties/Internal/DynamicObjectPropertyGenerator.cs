/*
 * Edits one named property of a DynamicObject through its DynamicObjectRootCategoryGenerator,
 * reading and writing the value by name and converting between the stored form and the editor
 * form. The constructor picks a PropertyEditorAttribute from the DataDescription, and that choice
 * also decides IsList and which conversions apply. Every list operation fetches the list through
 * CheckListProperty, changes it, and writes the whole list back through Value, which stores it and
 * raises ValueChanged. Complex values are edited in child context providers, one for the value and
 * one per list index. When a child finishes, its target is written back and the provider is
 * dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceInterface.ThirdParty.Outbound;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DynamicObjectPropertyGenerator : IPropertyGenerator, IPropertyGeneratorWithHeight
    {
        private DynamicObjectRootCategoryGenerator rootGenerator;
        private DataDescription data;
        private PropertyEditorAttribute propertyEditorAttribute;
        
        internal DataDescription Data
        {
            get { return data; }
        }

        /// <summary>
        /// Cached child editors: one for the whole value, and one per list index. Each is cleared
        /// when its edit completes.
        /// </summary>
        private IContextProvider childValueContext = null;
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
        /// <summary>
        /// Set when the property's type is abstract and it has no value yet. While set, Value
        /// returns a placeholder text instead of the stored value.
        /// </summary>
        private bool isAbstractNull = false;

        public DynamicObjectPropertyGenerator(DynamicObjectRootCategoryGenerator rootGenerator, DataDescription data, string label)
        {
            if (rootGenerator == null)
                throw new ArgumentNullException("rootGenerator");
            if (data == null)
                throw new ArgumentNullException("data");

            this.rootGenerator = rootGenerator;
            this.data = data;

            // DisplayLabel falls back to the property name when no label is given. Label is always
            // the name, and that name is the key used for GetValue and SetValue on the root
            // generator.
            this.DisplayLabel = label ?? data.Name;
            this.Label = data.Name;

            // Editor choice, in order: an explicit EditorAttribute; the registry editor for the
            // native type of a QuameVex (an array type when the property is a list); a link-array
            // editor for lists of defined types; an enum editor; a complex-type editor; otherwise
            // an InvalidOperationException.
            if (data.EditorAttribute != null)
            {
                propertyEditorAttribute = data.EditorAttribute;
            }
            else if(data.Type is QuameVex)
            {
                Type nativeType = ((QuameVex) data.Type).ToNativeType();
                // When the QuameVex has no native type, no editor is chosen and
                // propertyEditorAttribute stays null, so EditorClassName and MvcViewName return
                // empty strings and Height returns null.
                if (nativeType != null)
                {
                    if(data.IsList)
                        nativeType = nativeType.MakeArrayType();
                    propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType(nativeType);
                    // An abstract type has no instance that could be created. So when no value is
                    // stored, the property is shown read-only and marked with isAbstractNull.
                    if (propertyEditorAttribute is ComplexTypeEditorAttribute && nativeType.IsAbstract)
                    {
                        object value = this.rootGenerator.GetValue(this.data.Name);
                        if (value == null)
                        {
                            propertyEditorAttribute = new Attributes.ReadonlyEditorAttribute();
                            isAbstractNull = true;
                        }
                    }
                }
            }
            else if (data.Type is DecisionsDefinedType && data.IsList)
            { 
                propertyEditorAttribute = new LinkArrayEditorAttribute();
            }
            else if (data.Type is DecisionsEnumType)
            {
                propertyEditorAttribute = new EnumEditorAttribute();	
            }
            else if (data.Type is DecisionsDefinedType)
            {
                propertyEditorAttribute = new ComplexTypeEditorAttribute();	
            }
            else
                throw new InvalidOperationException(string.Format("Unknown property type: '{0}' (type: {1}).", data.Name, data.Type));
        }

        internal PropertyEditorAttribute PropertyEditorAttribute
        {
            get 
            { 
                return this.propertyEditorAttribute; 
            }
        }

        #region IPropertyGenerator Members

        /// <summary>
        /// The label for the property.
        /// </summary>
        public string DisplayLabel { get; private set; }

        /// <summary>
        /// The position of the DisplayLabel in relation to the edit control.
        /// </summary>
        public ContextPropertyNodeLabelPosition DisplayLabelPosition { get { return ContextPropertyNodeLabelPosition.Unspecified; } }

        /// <summary>
        /// The current value of the property.
        /// </summary>
        public object Value
        {
            get
            {
                if (isAbstractNull)
                {
                    return "no editable properties";
                }
                object value = this.rootGenerator.GetValue(data.Name);

                // A list of a defined type is copied from any enumerable into a new array typed to
                // the native element type. A null or non-enumerable value gives an empty array.
                // For example, a stored collection of 3 items becomes an array of length 3. Each
                // item must be assignable to that element type for the copy to succeed.
                if (this.IsList && this.data.Type is DecisionsDefinedType)
                { 
                    List<object> temp = new List<object>();
                    IEnumerable tempValue = value as IEnumerable;
                    if (tempValue != null)
                    {
                        foreach (var item in tempValue)
                        {
                            temp.Add(item);
                        }
                    }
                    Type elementType = DataUtilities.GetNativeType(this.data.Type);
                    Array newArray = Array.CreateInstance(elementType, temp.Count);
                    if(newArray.Length > 0)
                        temp.ToArray().CopyTo(newArray, 0);
                    value = newArray;
                    
                }
                else if (this.data.Type is DecisionsDefinedType && !(value is DynamicObject))
                {
                    if (this.data.Type is DecisionsEnumType)
                        value = this.propertyEditorAttribute.Convert(typeof(string), value);
                    else
                        value = SelveNo.ConvertType(value, (DecisionsDefinedType)this.data.Type);
                }
                else if (this.data.Type is QuameVex && this.propertyEditorAttribute != null)
                {
                    // A QuameVex value is converted to the editor's TypeOverride before it is
                    // handed to the editor.
                    value = this.propertyEditorAttribute.Convert(this.propertyEditorAttribute.TypeOverride, value);
                }

                return value;
            }
            set
            {
                // The setter reverses the getter's conversion. A QuameVex value goes to its native
                // type, or to an array of it for lists, and an enum goes to its native enum type.
                // All other types are stored exactly as given.
                if (this.data.Type is QuameVex && this.propertyEditorAttribute != null)
                {
                    Type type = ((QuameVex)this.data.Type).ToNativeType();
                    if (type != null && this.data.IsList)
                        type = type.MakeArrayType();
                    if (type != null)
                    {
                        value = this.propertyEditorAttribute.Convert(type, value);
                    }
                }
                else if (this.data.Type is DecisionsEnumType) 
                {
                    value = this.propertyEditorAttribute.Convert(((DecisionsEnumType)this.data.Type).GetNativeType(), value);  
                }


                this.rootGenerator.SetValue(this.data.Name, value);
                // A non-null write clears the placeholder state, but the editor chosen in the
                // constructor is kept. ValueChanged is raised after the value is stored, whether
                // or not the value is null.
                if (value != null) isAbstractNull = false;
                OnPropertyGeneratorValueChanged();
            }
        }

        private object ConvertForGet(object value)
        {
            if (this.data.Type is DecisionsDefinedType && !(value is DynamicObject))
            {
                value = SelveNo.ConvertType(value, (DecisionsDefinedType) this.data.Type);
            }
            else if (this.data.Type is QuameVex && this.propertyEditorAttribute != null)
            {
                value = this.propertyEditorAttribute.Convert(this.propertyEditorAttribute.TypeOverride, value);
            }
            return value;
        }

        /// <summary>
        /// The name of the ML client class that should be used to edit this property.  This class must implement ConfigurablePropertyEditor.
        /// </summary>
        public string EditorClassName
        {
            get
            {
                // Empty when no editor was chosen.
                if (propertyEditorAttribute == null)
                    return string.Empty;
                return propertyEditorAttribute.ClassName;
            }
        }

        public string MvcViewName
        {
            get
            {
                if (propertyEditorAttribute == null)
                    return string.Empty;
                return propertyEditorAttribute.MvcViewName;
            }
        }
        

        /// <summary>
        /// Additional data to be supplied to the editor.
        /// </summary>
        public IDictionary<string, object> EditorData
        {
            get
            {
                // Only a QuameVex property with a data-provider editor reaches the first branch.
                // For a list, the member type is rewritten to the array type, so the provider sees
                // the same type that the setter stores.
                PropertyEditorDataProviderAttribute dataProvider = this.propertyEditorAttribute as PropertyEditorDataProviderAttribute;
                if (dataProvider != null && this.data.Type is QuameVex)
                {
                    var memberInfo = new MemberInformation {MemberName = this.data.Name, MemberType = this.data.Type as QuameVex};
                    if (this.data.IsList && memberInfo.MemberType != null)
                        memberInfo.MemberType = new QuameVex(((QuameVex) this.data.Type).ToNativeType()?.MakeArrayType());
                    return dataProvider.GetEditorData(this.rootGenerator.Target, memberInfo);
                }
                else
                {
                    // Any exception in this branch, including the one thrown when the editor is
                    // not a data provider, is swallowed, and an empty dictionary is returned.
                    try
                    {
                        if (this.data.Type is DecisionsEnumType)
                        {
                            var memberInfo = new MemberInformation {MemberName = this.data.Name, MemberType = new QuameVex(((DecisionsEnumType) this.data.Type).GetNativeType())};
                            return dataProvider.GetEditorData(this.rootGenerator.Target, memberInfo);
                        }
                        return dataProvider.GetEditorData(this.rootGenerator.Target, null);
                    }
                    catch
                    {
                        return new Dictionary<string, object>(); //No data.
                    }
                }
            }
        }

        /// <summary>
        /// Should the property be displayed in the ML client?
        /// </summary>
        public bool IsVisible
        {
            get { return true; }
        }

        public bool IsList
        {
            // Decided by the editor type, not by data.IsList. An explicit EditorAttribute that is
            // not an array editor therefore makes a list-typed property non-list here.
            get {return this.propertyEditorAttribute is ArrayTypeEditorAttribute; }
        }

        public object GetListValue(int index)
        {
            IList list = CheckListProperty();
            // The index is not checked here, so the list's own indexer determines what happens
            // when it is out of range.
            return list[index];
        }

        public void SetListValue(int index, object value)
        {
            IList list = CheckListProperty();
            // The item is written into the list in place, and the list is then reassigned through
            // Value so that conversion, storage and ValueChanged all happen.
            list[index] = value;
            this.Value = list;
        }

        public int AddListValue(string itemType)
        {
            IList list = CheckListProperty();
            // Appending is the same as inserting at Count, so the returned index equals the old
            // length.
            return this.InsertListValue(list.Count, itemType);
        }

        public int InsertListValue(int index, string itemType)
        {
            IList list = CheckListProperty();
            object itemValue = null;
            Type arrayElementType = null;
            // The new item is created from TypeOverride when the editor uses an overridden type;
            // otherwise it is created from the property's data type.
            if (this.PropertyEditorAttribute is Attributes.Internal.IUseOverridenType && (this.PropertyEditorAttribute as Attributes.Internal.IUseOverridenType).UseOverridenType)
            {
                arrayElementType = this.PropertyEditorAttribute.TypeOverride;
                itemValue = DataUtilities.CreateInstance(new QuameVex(arrayElementType), false);
            }
            else
            {
                arrayElementType = ArrayUtilities.GetListElementType(list.GetType());
                itemValue = DataUtilities.CreateInstance(this.data.Type, false);
            }

            
            // Arrays have a fixed size, so the items are copied into a fresh array, a longer array
            // is built with the new item at the index, and that array replaces the value. The
            // returned index is always the one passed in.
            if (list.GetType().IsArray)
            {
                Array origArray = Array.CreateInstance(list.GetType().GetElementType(), list.Count);
                list.CopyTo(origArray, 0);
                Array newArray = ArrayUtilities.InsertItem(origArray, index, itemValue);
                this.Value = newArray;
                return index;
            }
            else
            {
                list.Insert(index, itemValue);
                this.Value = list;
                return index;
            }
        }

        public void RemoveListValue(int index)
        {
            IList list = CheckListProperty();
            Type arrayElementType = ArrayUtilities.GetListElementType(list.GetType());
            // For example, an array of length 4 with index 1 becomes length 3, holding old items
            // 0, 2 and 3. Non-array lists are changed in place and written back.
            if (list.GetType().IsArray)
            {
                Array newArray = Array.CreateInstance(arrayElementType, list.Count - 1);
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

        public int MoveListItemUp(int index)
        {
            var list = CheckListProperty();
            // Returns -1 for an index of 0 or below and leaves the list unchanged. Otherwise it
            // swaps with the previous item and returns the new index, so index 2 swaps with 1 and
            // returns 1.
            if (index <= 0)
                return -1;

            object tempVal = list[index];
            list[index] = list[index - 1];
            list[index - 1] = tempVal;
            this.Value = list;

            return index - 1;
        }

        public int MoveListItemDown(int index)
        {
            var list = CheckListProperty();
            // Returns -1 when the item is already last, or beyond. Otherwise it swaps with the
            // next item and returns index plus one.
            if (index >= list.Count - 1)
                return -1;

            object tempVal = list[index];
            list[index] = list[index + 1];
            list[index + 1] = tempVal;
            this.Value = list;

            return index + 1;
        }

        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            // Providers are cached by index, so a repeated call for the same index returns the
            // same editor until its edit completes.
            if (childListContexts.ContainsKey(index))
                return childListContexts[index];

            object listValue = GetListValue(index);
            if(listValue == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            // DynamicObjects get their own provider type, and any other object is edited by
            // reflection. Either way, completion is routed to OnChildProviderEditCompleted.
            if (listValue is DynamicObject)
            {
                DynamicObjectContextProvider provider = new DynamicObjectContextProvider((DynamicObject)listValue);
                provider.AfterEditComplete += this.OnChildProviderEditCompleted;
                childListContexts[index] = provider;
                return provider;
            }
            else // Any native type supporting categories.
            {
                ReflectionContextProvider provider = new ReflectionContextProvider(listValue);
                provider.AfterEditComplete += this.OnChildProviderEditCompleted;
                childListContexts[index] = provider;
                return provider;
            }
        }
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            // Does nothing when no context has been opened for this index.
            if (childListContexts.ContainsKey(index))
                childListContexts[index].EditComplete(completeType);
        }

        /// <summary>
        /// Guarantees a list of the expected element type before any list operation. If the stored
        /// value is missing or has another element type, it is replaced, and ValueChanged is
        /// raised: with an empty TypeOverride array when the editor uses an overridden type,
        /// otherwise with a fresh list instance of the data type.
        /// </summary>
        private IList CheckListProperty()
        {
            if (!this.IsList)
                throw new InvalidOperationException("Current property is not a list.");

            IList list = this.Value as IList;
            if (this.propertyEditorAttribute is Attributes.Internal.IUseOverridenType && (this.propertyEditorAttribute as Attributes.Internal.IUseOverridenType).UseOverridenType)
            {
                if (list == null || !list.GetType().GetElementType().Equals(this.propertyEditorAttribute.TypeOverride))
                {
                    Array array = Array.CreateInstance(this.propertyEditorAttribute.TypeOverride, 0);
                    list = array;
                    this.Value = array;
                }
            }
            else if (list == null || !list.GetType().GetElementType().Equals(DataUtilities.GetNativeType(this.Data.Type)))
            {
                this.Value = DataUtilities.CreateInstance(this.data.Type, true);
                list = this.Value as IList;
            }

            if (list == null)
                throw new InvalidOperationException("Property is not a list.");

            return list;
        }


        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            this.CompleteValueContext(completeType);
            // The keys are copied first. If completion raises AfterEditComplete, the handler
            // removes entries from childListContexts, and a Dictionary cannot change while it is
            // being enumerated.
            foreach(int index in childListContexts.Keys.ToArray())
                this.CompleteListItemContext(index, completeType);
        }

        public void Submit()
        {
            // Submit is forwarded to the open value context and to each open list-item context.
            if (childValueContext != null)
                childValueContext.Submit();
            foreach(IContextProvider contextProvider in childListContexts.Values)
            { 
                if(contextProvider == null)
                { 
                }
                else
                    contextProvider.Submit();
            }
               
        }
        #endregion

        #region IValueEditor Members

        public ICategoryGenerator Parent { get; set; }

        public int SortKey { get; internal set; }

        public string Label { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyGeneratorEventHandler ValueChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyGeneratorValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, new PropertyGeneratorEventArgs(this));
        }

        #endregion

        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // Only one value context exists at a time. A second call returns the same provider
            // until that one completes.
            if (childValueContext != null)
                return childValueContext;

            object currentValue = rootGenerator.GetValue(data.Name);
            // A missing value is created and stored first, so the child editor works on the same
            // object the DynamicObject holds.
            if (currentValue == null)
                rootGenerator.SetValue(data.Name, currentValue = DataUtilities.CreateInstance(data.Type, data.IsList));
            if (currentValue == null)
                throw new InvalidOperationException("Cannot create context with null value.");

            if (currentValue is DynamicObject)
                childValueContext = new DynamicObjectContextProvider((DynamicObject)currentValue);
            else // Any object supporting categories.
                childValueContext = new ReflectionContextProvider(currentValue);

            childValueContext.AfterEditComplete += this.OnChildProviderEditCompleted;
            return childValueContext;
        }

        private void OnChildProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // The handler unsubscribes itself, and whichever completion type is reported, it
            // writes the child's target back. A value context is stored directly, without
            // conversion, and then cleared. A list context is written through SetListValue and
            // then removed from the cache.
            if (sender == null)
                return;
            sender.AfterEditComplete -= this.OnChildProviderEditCompleted;
            if (sender == childValueContext)
            {
                rootGenerator.SetValue(data.Name, this.GetValueFromContext(childValueContext));
                OnPropertyGeneratorValueChanged();
                childValueContext = null;
            }
            else if (childListContexts.ContainsValue(sender))
            {
                KeyValuePair<int, IContextProvider> pair = childListContexts.FirstOrDefault(kvp => kvp.Value == sender);
                // FirstOrDefault yields a default pair whose Value is null when nothing matches.
                // This check ensures only a real entry is written back.
                if (pair.Value == sender)
                {
                    this.SetListValue(pair.Key, this.GetValueFromContext(pair.Value));
                    childListContexts.Remove(pair.Key);
                }
            }
        }

        private object GetValueFromContext(IContextProvider provider)
        {
            // Only the two provider types created in this class are understood. Any other type
            // throws.
            if (provider is ReflectionContextProvider)
                return ((ReflectionContextProvider)provider).Target;
            else if (provider is DynamicObjectContextProvider)
                return ((DynamicObjectContextProvider)provider).Target;
            else
                throw new InvalidOperationException("Unknown context provider type.");
        }

        public void CompleteValueContext(EditCompleteType completeType)
        {
            // Does nothing when no value context is open.
            if (childValueContext == null)
                return;

            childValueContext.EditComplete(completeType);
        }

        public ValidationIssue[] ValidationIssues
        {
            get
            {
                object valueObject = this.rootGenerator.GetValue(this.data.Name);
                // A missing value has no issues. Otherwise, rules run on the converted Value while
                // the editor checks the raw stored value, and only non-null issues whose
                // ReferenceProperty equals this property's name are kept.
                if (valueObject != null)
                {
                    List<ValidationIssue> issues = new List<ValidationIssue>();
                    var ruleIssues = ValidationEngine.RunRulesOnObject(this.Value);
                    if (ruleIssues != null) issues.AddRange(ruleIssues);
                    if (this.PropertyEditorAttribute != null)
                    {
                        var editorIssues = this.PropertyEditorAttribute.GetValidationIssues(valueObject, this.data);
                        if (editorIssues != null) issues.AddRange(editorIssues);
                    }
                    return issues.Where(vi => vi != null && vi.ReferenceProperty == this.data.Name).ToArray();
                }
                else
                    return new ValidationIssue[0];
            }
        }

        public double? Height
        {
            // Null when no editor was chosen.
            get { return this.PropertyEditorAttribute?.Height; }
        }
    }
}

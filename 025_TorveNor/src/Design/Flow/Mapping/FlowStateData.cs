/*
 * Holds the data passed between flow steps and the descriptions of that data. FlowStateData is a
 * named-value dictionary on KeyValueDictionary; it adds cloning of values that implement
 * ICloneableData, value-based equality and a pass-through hook for added values. DataDescription
 * describes one named datum (type, list/null/read-only flags, display and editor settings) and
 * handles its own persistence, validation and ordering. Its sub-element flags are cached lazily,
 * and the cache is cleared whenever Type or IsList changes. DataReference resolves a value on
 * demand by running a sync step of a flow and reading one named output, caching the result even
 * when it is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable]
    public class FlowStateData : KeyValueDictionary
    {
        /// <summary>
        /// Identity hook: every value the base dictionary adds comes through ProcessAddedData to
        /// here and is returned unchanged.
        /// </summary>
        public object ProcessOutputValue(object value)
        {
            return value;
        }

        #region legacy serialization

        /// <summary>
        /// Runs after base.ReadComplete and does nothing, so reading adds no processing beyond the
        /// base class.
        /// </summary>
        private void ProcessReadComplete()
        {
        }

        #endregion
        #region template stuff

        public FlowStateData()
        {
        }

        /// <summary>
        /// Each constructor hands its initial entries to the matching KeyValueDictionary
        /// constructor.
        /// </summary>
        public FlowStateData(IDictionary<string, object> values)
            : base(values)
        {
        }

        public FlowStateData(params DataPair[] values)
            : base(values)
        {
        }

        public FlowStateData(params KeyValuePair<string, object>[] values)
            : base(values)
        {
        }

        public FlowStateData(params KeyValuePairDataStructure[] values)
            : base(values)
        {
        }

        public FlowStateData(IList<KeyValuePairDataStructure> values)
            : base(values)
        {
        }
        
        public DataPair[] ToDataPairs()
        {
            // One DataPair per stored entry, key to Name and stored value to OutputValue, in the
            // order GetDataValues returns them.
            return this.GetDataValues().Select(dv => new DataPair() { Name = dv.Key, OutputValue = dv.Value }).ToArray();
        }

        public bool ContainsValue(string name)
        {
            // Tests for a key name, not a value; it is the same check as ContainsKey.
            return this.ContainsKey(name);
        }

        public string[] DataNames
        {
            get
            {
                // A fresh array of the keys; Equals compares these arrays first.
                return this.Keys.ToArray();
            }
        }

        public override void ReadComplete()
        {
            base.ReadComplete();
            this.ProcessReadComplete();
        }
        #endregion

        public object Clone()
        {
            // With SkipClone set, the copy is shallow: a new dictionary over the same value
            // objects.
            if (this.SkipClone) // if skipping clone, no need to do additional work.
            {
                return new FlowStateData(this.GetDataValues());
            }

            // otherwise scan for values that implement ICloneableData we need to clone
            //  -- also while iterating also check array of ICloneableData
            IList<KeyValuePairDataStructure> items = this.GetDataValues();
            // Records whether any value actually needed cloning; it decides the SkipClone flag of
            // the copy.
            bool anyCloned = false;
            KeyValuePairDataStructure[] clonedValues = new KeyValuePairDataStructure[items.Count];
            int idx = 0;
            foreach(var item in items)
            {
                // The raw stored value is used, without preprocessing, so the clone holds exactly
                // what was stored.
                var rawValue = item.GetValueWithoutPreprocessing();
                if (rawValue != null) {
                    if (rawValue is ICloneableData) {
                        anyCloned = true;
                        clonedValues[idx] = new KeyValuePairDataStructure(item.Key,((ICloneableData)rawValue).CloneData());
                    } else if (rawValue.GetType().IsArray && typeof(ICloneableData).IsAssignableFrom(rawValue.GetType().GetElementType())) {
                        anyCloned = true;
                        clonedValues[idx] = new KeyValuePairDataStructure(item.Key, ArrayUtilities.Clone<ICloneableData>(rawValue as ICloneableData[]));
                    } else {
                        clonedValues[idx] = new KeyValuePairDataStructure(item.Key, rawValue);
                    }
                } else {
                    // Null values keep their key, so the copy has every key of the source, in the
                    // same order.
                    clonedValues[idx] = new KeyValuePairDataStructure(item.Key, rawValue);
                }
                 
                ++idx;
            }

            var newDic = new FlowStateData(clonedValues);
            // A copy with nothing cloned is marked SkipClone, so cloning it later takes the
            // shallow path. Example: a state holding only a string and an int gets SkipClone =
            // true; one holding a DataDescription gets false.
            newDic.SkipClone = !anyCloned;
            return newDic;
        }

        public override bool Equals( object obj )
        {
            if( obj is FlowStateData ) {
                FlowStateData other = obj as FlowStateData;

                // The key sets must match first. Then each own entry is looked up by name in the
                // other and compared with DataPair.Equals, so a difference in any single value
                // makes the two unequal.
                if (!ArrayUtilities.AreArraysEqual(other.DataNames, this.DataNames, true))
                    return false;

                DataPair[] otherOutputs = other.ToDataPairs();
                DataPair[] ownOutputs = this.ToDataPairs();

                for( int i = 0; i < ownOutputs.Length; i++ ) {
                    DataPair rd = ownOutputs[i];
                    DataPair found = otherOutputs.FirstOrDefault(r => r.Name == rd.Name);
                    if( found == null )
                        return false;

                    if( !rd.Equals( found ) )
                        return false;
                }
                return true;
            }
            else
                return base.Equals( obj );
        }

        #region IDynamicDataContainer

        protected override object ProcessAddedData(object value)
        {
            return this.ProcessOutputValue(value);
        }
        #endregion

        public override int GetHashCode()
        {
            // Every instance returns the same hash, so any two FlowStateData that Equals reports
            // equal also hash alike, whatever their contents.
            return "FlowStateData".GetHashCode();
        }
    }

    /// <summary>
    /// Equals covers type, name and the list, null and read-only flags. FullEqual also compares the
    /// two hidden flags and the editor attribute's type.
    /// </summary>
    [DataContract()]
    [Writable]
    public sealed class DataDescription : ICloneableData, IEquatable<DataDescription>, IWritable, IValidationSource, IComparable<DataDescription>, IComparable
    {
        public DataDescription()
        {

        }

        /// <summary>
        /// The flags are set after the (type, name) constructor has stored type and name.
        /// </summary>
        public DataDescription(DecisionsType type, string name, bool isList, bool canBeNull, bool isReadOnly) : this(type, name)
        {
            this.isList = isList;
            this.canBeNull = canBeNull;
            this.isReadOnly = isReadOnly;
        }

        public DataDescription(DecisionsType type, string name)
        {
            this.type = type;
            this.name = name;
       }
        
        /// <summary>
        /// A System.Type is wrapped in a new QuameVex before being stored as the DecisionsType. The
        /// list, null and read-only flags keep their false defaults.
        /// </summary>
        public DataDescription(System.Type type, string name)
            : this(new QuameVex(type), name)
        {
        }

        public DataDescription(System.Type type, string name, bool isList)
            : this((DecisionsType)new QuameVex(type), name, isList, false, false)
        {
            
        }


        #region Properties

        [WritableValue]
        [DataMember]
        [TorveNor.Design.Properties.PropertyHidden]
        public string TagValue
        {
            get
            {
                return this.tagValue;
            }
            set
            {
                this.tagValue = value;
            }
        }

        private string tagValue;

        /// <summary>
        /// Cached answers of the sub-element checks; null means not yet computed. The Type and
        /// IsList setters and the Reset methods clear them.
        /// </summary>
        private bool? hasReadableSubElements;

        private bool? hasWritableSubElements;

        private DecisionsType type = null;

        [WritableValue]
        private string name = string.Empty;

        [WritableValue]
        private bool isList = false;

        [WritableValue]
        private bool canBeNull = false;

        [WritableValue]
        private bool isReadOnly = false;

        [WritableValue]
        private bool isSealed = false;

        [WritableValue]
        private string pathName = string.Empty;

        [WritableValue]
        private string[] categories;

        [WritableValue]
        private string displayName;

        /// <summary>
        /// Stored inverted, so the default false means selectable; DesignerSelectable negates it
        /// both ways.
        /// </summary>
        [WritableValue]
        private bool designerNotSelectable;

        [WritableValue]
        private bool isHiddenForMapping = false;
        [WritableValue]
        private bool isHiddenForMerge = false;

        private TorveNor.Design.Properties.PropertyEditorAttribute editorAttribute;

        [WritableValue]
        private int sortIndex = 0;

        [DataMember]
        public string[] Categories
        {
            get
            {
                return this.categories;
            }
            set
            {
                this.categories = value;
            }
        }

        [DataMember]
        public int SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            set
            {
                this.sortIndex = value;
            }
        }

        [DataMember]
        public DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                this.type = value;
                // A new type can change the sub-element answers, so the cached flags are cleared.
                this.ResetWritableFlags();
            }
        }

        [DataMember]
        public string FullTypeName
        {
            get
            {
                // The setter ignores assignments. The value always comes from Type and is null
                // when Type is null.
                return this.type?.GetTypeName();
            }
            set
            {
            }
        }

        [DataMember]
        public string FormattedTypeName
        {
            get
            {
                // Empty when there is no type or its Name is null; otherwise the type formats its
                // own name, given the list flag.
                return this.type?.Name != null ? this.type.FormatName(this.isList) : "";
            }
            set
            {
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        public string DisplayName
        {
            get
            {
                // Derived from Name on first read and stored in the field, so a later Name change
                // does not update a display name already cached. Assigning null makes the next
                // read derive it again.
                if (displayName == null && Name != null)
                {
                    displayName = GetDefaultDisplayName(Name);
                }
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        private string GetDefaultDisplayName(string name)
        {
            return StringUtils.SplitCamelCaseString(name, true);
        }

        [DataMember]
        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(this.DisplayName))
                {
                    // The name is appended only when the display name is custom. Example: Name
                    // "CustomerId" with DisplayName "Client" gives "Client [CustomerId]"; with no
                    // display name set, the derived default is returned alone.
                    bool titleHasName = Name != null && DisplayName != Name && DisplayName != GetDefaultDisplayName(Name);
                    return titleHasName ? this.DisplayName + " [" + this.Name + "]" : this.DisplayName;
                }
                return this.Name ?? string.Empty;
            }
            set { }
        }

        [DataMember]
        public bool IsList
        {
            get
            {
                return this.isList;
            }
            set
            {
                this.isList = value;
                this.ResetWritableFlags();
            }
        }

        private void ResetWritableFlags()
        {
            this.hasReadableSubElements = null;
            this.hasWritableSubElements = null;
        }

        [DataMember]
        public bool CanBeNull
        {
            get
            {
                return this.canBeNull;
            }
            set
            {
                this.canBeNull = value;
            }
        }

        [DataMember]
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }

        [DataMember]
        public bool IsSealed
        {
            get
            {
                return this.isSealed;
            }
            set
            {
                this.isSealed = value;
            }
        }

        [DataMember]
        public string NestedVariableName
        {
            get
            {
                return this.pathName;
            }
            set
            {
                this.pathName = value;
            }
        }

        [DataMember]
        [System.ComponentModel.DefaultValue(true)]
        public bool DesignerSelectable
        {
            get
            {
                return !this.designerNotSelectable;
            }
            set
            {
                this.designerNotSelectable = !value;
            }
        }

        [DataMember]
        public bool IsHiddenForMapping
        {
            get
            {
                return this.isHiddenForMapping;
            }
            set
            {
                this.isHiddenForMapping = value;
            }
        }

        [DataMember]
        public bool IsHiddenForMerge
        {
            get
            {
                return this.isHiddenForMerge;
            }
            set
            {
                this.isHiddenForMerge = value;
            }
        }

        public TorveNor.Design.Properties.PropertyEditorAttribute EditorAttribute
        {
            get
            {
                return this.editorAttribute;
            }
            set
            {
                this.editorAttribute = value;
            }
        }

#endregion

        #region ICloneableData Members

        object ICloneableData.CloneData()
        {
            return this.CloneData();
        }

        public DataDescription CloneData()
        {
            DataDescription dd = new DataDescription();
            dd.CanBeNull = this.CanBeNull;
            dd.IsList = this.IsList;
            dd.IsReadOnly = this.IsReadOnly;
            dd.IsSealed = this.IsSealed;
            dd.Name = this.Name;
            dd.NestedVariableName = this.NestedVariableName;
            dd.Type = this.Type;
            dd.EditorAttribute = this.EditorAttribute;
            // Categories and EditorAttribute are assigned by reference, so the copy shares those
            // objects with the source.
            dd.Categories = this.Categories;
            dd.SortIndex = this.SortIndex;
            // The raw field is copied, so a display name never computed on the source stays null
            // and is derived later from the copy's own Name.
            dd.displayName = displayName;
            // The cached flags are copied after Type and IsList because those setters clear them;
            // this order keeps the source's cached answers.
            dd.hasReadableSubElements = this.hasReadableSubElements;
            dd.hasWritableSubElements = this.hasWritableSubElements;
            return dd;
        }

        public DataDescription CloneData(string name, string displayName = null)
        {
            // Renames the copy. A null displayName keeps the copied display name; if the source
            // had never computed one, it is still derived from the new name.
            DataDescription dd = this.CloneData();
            dd.Name = name;
            if (displayName != null)
            {
                dd.DisplayName = displayName;
            }
            return dd;
        }

        #endregion

        #region IEquatable<DataDescription> Members

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DataDescription);
        }

        public bool Equals(DataDescription other)
        {
            // Only type, name and the list, null and read-only flags count; display, category,
            // sort, tag and hidden settings do not.
            if (other == null)
                return false;
            bool equals = Object.Equals(this.type, other.type) && String.Equals(this.name, other.name) && Object.Equals(this.isList, other.isList) && Object.Equals(this.canBeNull, other.canBeNull) && Object.Equals(this.isReadOnly, other.isReadOnly);
            return equals;
        }

        public static bool FullEqual(DataDescription a, DataDescription b)
        {
            // Two nulls are equal; exactly one null is not.
            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;
            
            // check property editor combinations first (like npe):
            bool editorPropEqual = a.EditorAttribute == null && b.EditorAttribute == null
            || a.EditorAttribute != null && b.EditorAttribute != null && String.Equals( a.EditorAttribute.GetType().FullName, b.EditorAttribute.GetType().FullName );

            // Editor attributes match when both are null or both are of the same full type name;
            // their property values are not compared. The rest extends Equals with the two hidden
            // flags.
            bool equals = Object.Equals(a.Type, b.Type) && String.Equals(a.Name, b.Name) && Object.Equals(a.IsList, b.IsList) && Object.Equals(a.CanBeNull, b.CanBeNull) && Object.Equals(a.IsReadOnly, b.IsReadOnly) && Object.Equals(a.IsHiddenForMapping, b.IsHiddenForMapping) && Object.Equals(a.IsHiddenForMerge, b.IsHiddenForMerge) && editorPropEqual;
            return equals;
        }

        #endregion

        #region IWritable Members

        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // The editor comes back either as a stored object or, when only its class name was
            // saved, as a new instance from the parameterless constructor. An unknown class name
            // is logged as a warning and leaves the field as it was.
            if (stream.ContainsValue("editor_attribute"))
            {
                // cache if possible, avoid re-creating
                this.editorAttribute = stream.GetValue<TorveNor.Design.Properties.PropertyEditorAttribute>( "editor_attribute" );
            } else if( stream.ContainsValue( "editor_attribute_classname" ) ) {
                var typeName = stream.GetValue<String>( "editor_attribute_classname" );
                var type = TypeUtilities.FindTypeByFullName(typeName, true);
                if( type != null ) {
                    this.editorAttribute = (TorveNor.Design.Properties.PropertyEditorAttribute)Activator.CreateInstance( type );
                } else {
                    LogConstants.FLOW_ENGINE.Warn( "Property Editor Type '{0}' was not found", typeName );
                }
            }

            // A "typeName" entry without "type" is read as a full type name and wrapped in a new
            // QuameVex. When "type" exists, "type_name" names the class used to read it back. With
            // neither, the type becomes null. The field is set directly, so the cached sub-element
            // flags are not cleared here.
            if (stream.ContainsValue("typeName") && !stream.ContainsValue("type"))
            {
                var typeName = stream.GetValue<String>("typeName");
                this.type = new QuameVex(TypeUtilities.FindTypeByFullName(typeName, true));
            }
            else if (stream.ContainsValue("type"))
            {
                var typeName = stream.GetValue<string>("type_name");
                var t = TypeUtilities.FindTypeByFullName(typeName, true);
                this.type = (DecisionsType)stream.GetValue("type", t);
            }
            else
            {
                this.type = null;
            }
        }

        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
            if (this.editorAttribute != null)
            {
                // Mirrors Read: a writable editor attribute is stored whole. Otherwise only its
                // class name is stored, and only if the class has a public parameterless
                // constructor; an editor meeting neither test is not saved.
                if (TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.IsWritable(this.editorAttribute.GetType()))
                {
                    stream.Add("editor_attribute", this.editorAttribute);
                } else if( this.editorAttribute.GetType().GetConstructor(System.Type.EmptyTypes) != null ) {
                    stream.Add("editor_attribute_classname", this.editorAttribute.GetType().FullName);
                }
            }

            if (this.type != null)
            {
                // Records the runtime class of the DecisionsType object itself, not the described
                // data type, so Read can restore "type" into that class.
                stream.Add("type_name", this.type.GetType().AssemblyQualifiedName);
                stream.Add("type", this.type);
            }
        }

        #endregion

        #region IValidationSource Members

        public bool IsValid()
        {
            // Only Fatal-level issues make the description invalid; a null issue array counts as
            // none.
            return !(this.GetValidationIssues() ?? new ValidationIssue[0]).Any(x => x.Level == BreakLevel.Fatal);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // at this point we don't really want to care about this condition... it is possible that we will add new 
            //  breaking conditions here in the future...

            List<ValidationIssue> output = new List<ValidationIssue>();

            if (String.IsNullOrEmpty(Name))
                output.Add(new ValidationIssue("Name must be specified"));

            // A null Type adds two issues: this unflagged one and the breaking one just below.
            if (Type == null)
                output.Add(new ValidationIssue("Type must be specified"));

            if (this.Type == null) {
                output.Add(new ValidationIssue(this, "Type not specified") { IsBreakingIssue = true });
            } else if( this.Type is QuameVex ) {
                try {
                    // For a QuameVex, failing to resolve the native type is a breaking issue,
                    // whether resolution returns null or throws; in the second case the exception
                    // text is attached.
                    if( ( this.Type as QuameVex ).ToNativeType() == null )
                        output.Add( new ValidationIssue( this, "Could not find type: " + this.Type.GetTypeName() ) { IsBreakingIssue = true } );
                } catch( Exception ex ) {
                    output.Add( new ValidationIssue( this, "Could not find type: " + this.Type.GetTypeName(), ex.ToString() ) { IsBreakingIssue = true } );
                }
            }

            return output.ToArray();
        }

        #endregion
        #region IComparable<DataDescription> Members

        public int CompareTo(DataDescription other)
        {
            // A null name on either side makes the two compare equal. Otherwise the order follows
            // string.CompareTo, which is culture-sensitive.
            if (this.Name == null || other.Name == null)
                return 0;
            return this.Name.CompareTo(other.Name);
        }

        #endregion

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            // Example: a list named "Items" that can be null prints as "Items [<simple type name>
            // - List - Can Be Null]"; a null Type leaves that part of the bracket empty.
            sb.Append(Name).Append(" [").Append(this.Type?.GetSimpleTypeName() ?? "");
            if (this.IsList)
                sb.Append(" - List");
            if (this.CanBeNull)
                sb.Append(" - Can Be Null");
            sb.Append("]");
            return sb.ToString();
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for objects that are not DataDescription.
            return this.CompareTo((DataDescription)obj);
        }

        #endregion

        [DataMember]
        public bool HasReadableSubElements
        {
            get
            {
                // Computed once and then cached. Three false results are not cached: the early
                // return for a null type, the one for an unresolved native type, and the one after
                // an exception. A later read therefore tries again.
                if (!this.hasReadableSubElements.HasValue)
                {
                    if (this.type == null)
                    {
                        return false;
                    }

                    try
                    {
                        if( this.Type is QuameVex && ( this.Type as QuameVex ).GetNativeType() == null )
                        {
                            return false;
                        }
                        
                        hasReadableSubElements = TorveNor.Utilities.Data.DataUtilities.HasSubElements(this, DataDescriptionType.Read);
                    }
                    catch (Exception ex)
                    {
                        LogConstants.FLOW_ENGINE.Warn("cannot fetch sub type " + ex.ToString());
                        // it would break a lot of things to throw, for now. That will force us to look at all the places where it is actually breaking.
                        return false;
                    }
                }
                return hasReadableSubElements.Value;
            }
            set
            {
                // An assigned value stands as the cached answer until Type or IsList changes or a
                // Reset method is called.
                this.hasReadableSubElements = value;
            }
        }

        [DataMember]
        public bool HasWritableSubElements
        {
            get
            {
                // Same caching as HasReadableSubElements, but the whole getter is guarded and
                // failures are logged as errors rather than warnings.
                try
                {
                    if (!this.hasWritableSubElements.HasValue)
                    {
                        if (this.type == null)
                        {
                            return false;
                        }

                        if( this.Type is QuameVex && ( this.Type as QuameVex ).GetNativeType() == null ) {
                            return false;
                        }
                        
                        hasWritableSubElements = TorveNor.Utilities.Data.DataUtilities.HasSubElements(this, DataDescriptionType.Write);
                    }
                    return hasWritableSubElements.Value;
                }
                catch (Exception ex)
                {
                    LogConstants.FLOW_ENGINE.Error(ex, "Error finding sub elements");
                    return false;
                }
            }
            set
            {
                this.hasWritableSubElements = value;
            }
        }

        /// <summary>
        /// Removes the flag for whether this data description has readable sub-elements
        /// </summary>
        public void ResetHasReadableSubElements()
        {
            hasReadableSubElements = null;
        }

        /// <summary>
        /// Sets the flag for whether this data description has readable sub-elements
        /// </summary>
        /// <param name="hasSubElements"></param>
        public void SetHasReadableSubElements(bool hasSubElements)
        {
            hasReadableSubElements = hasSubElements;
        }

        /// <summary>
        /// Removes the flag for whether this data description has writable sub-elements
        /// </summary>
        public void ResetHasWritableSubElements()
        {
            hasWritableSubElements = null;
        }

        /// <summary>
        /// Sets the flag for whether this data description has writable sub-elements
        /// </summary>
        /// <param name="hasSubElements"></param>
        public void SetHasWritableSubElements(bool hasSubElements)
        {
            hasWritableSubElements = hasSubElements;
        }
    }
    #region Data objects
    [Writable]
    public class DataReference : AbstractDataReference
    {
        /// <summary>
        /// Identify the flow, the step in it and the output name to read, plus the inputs to run
        /// that step with.
        /// </summary>
        [WritableValue]
        string flowId;
        [WritableValue]
        string stepId;
        [WritableValue]
        string dataName;
        [WritableValue]
        DataDescription dataTypeInfo;
        [WritableValue]
        TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData;
        

        /// <summary>
        /// Sentinel kept in value to remember a null result, so a null is cached instead of causing
        /// another step run; one instance is shared by every DataReference.
        /// </summary>
        private static object NULL_OBJ = new object();
        object value;
        public override object GetValue()
        {
            // Resolution runs only while value is null. The constructor with a mapping value never
            // leaves it null, so this path serves instances made with the parameterless
            // constructor that have not resolved yet.
            if (value == null)
            {
                FlowStep flowStep = FlowEngine.GetFlow(flowId).GetStepById(stepId);
                if (flowStep.WrappedStep is ISyncStep)
                {
                    // The step runs synchronously, either with the stored inputs turned into
                    // key/value pairs or with an empty input set when none were stored. An output
                    // name the result lacks resolves to null.
                    ResultData resultData = (stepInputData == null) ? flowStep.RunStepInternal(null, null, new KeyValuePairDataStructure[0]) : flowStep.RunStepInternal(null, null, stepInputData.Select(dp => new KeyValuePairDataStructure(dp.Name, dp.OutputValue)).ToArray());
                    value = resultData.ContainsValue(dataName) ? resultData[dataName] : null;
                    if (value == null)
                        value = NULL_OBJ;
                }
                else
                {
                    // Other step kinds are not run inline here, so resolving against them throws.
                    throw new Exception("Reference (step based) mapping is only allowed on 'sync' steps.  Use Reference (stored) mapping instead.");
                }
            }
            // The sentinel is turned back into null for callers.
            if (value == NULL_OBJ)
                return null;
            else
                return value;
        }

        public DataReference()
        {
        }

        public DataReference(string flowId, string stepId, string dataName, DataDescription dataTypeInfo, TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData, object mappingValue)
        {
            this.flowId = flowId;
            this.stepId = stepId;
            this.dataTypeInfo = dataTypeInfo;
            this.stepInputData = stepInputData;
            this.dataName = dataName;
            // A supplied mapping value is returned as is and the step never runs. A null mapping
            // value stores the sentinel, so GetValue returns null without running the step either.
            if (mappingValue == null)
                this.value = NULL_OBJ;
            else
                this.value = mappingValue;
        }
    }
#endregion

#region Data object superclasses (for refactorability)
    [Writable]
    public abstract class AbstractDataReference
    {
        /// <summary>
        /// Subclasses supply the mapped value on demand.
        /// </summary>
        public abstract object GetValue();
    }
#endregion
}

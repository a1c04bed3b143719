/*
 * Describes one named piece of flow data: its DecisionsType, name, list and null flags, read-only
 * and visibility flags, categories and editor attribute. It is exposed both as a data contract and
 * to the Writable storage through Read and Save. Most fields are persisted through WritableValue,
 * while the type and the editor attribute are written and read by hand in Save and Read because
 * they need class lookups. Equality covers only type, name and the list, null and read-only flags,
 * with narrower and wider variants alongside. Whether the type has readable or writable
 * sub-elements is computed lazily through DataUtilities and cached, and assigning Type or IsList
 * clears that cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping
{
    [DataContract]
    [Writable]
    public class DataDescription : ICloneableData, IEquatable<DataDescription>, IWritable,  IValidationSource, IComparable<DataDescription>, IComparable
    {
        /// <summary>
        /// Not marked WritableValue; Save writes it together with the name of its runtime class,
        /// and Read restores it from those entries.
        /// </summary>
        private DecisionsType type;
        /// <summary>
        /// Stays null until DisplayName is first read, which then fills it from Name, so null here
        /// means "use the default derived from Name".
        /// </summary>
        [WritableValue]
        private string displayName;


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

        /// <summary>
        /// Stored inverted so that the default false means selectable; DesignerSelectable flips the
        /// value on both get and set.
        /// </summary>
        [WritableValue]
        private bool designerNotSelectable = false;



        /// <summary>
        /// Exposed as NestedVariableName; IsRoot treats a value with no dot as a top-level
        /// variable.
        /// </summary>
        [WritableValue]
        private string pathName = string.Empty;

        [WritableValue]
        private bool isHiddenForMapping = false;

        [WritableValue]
        private bool isHiddenForMerge = false;

        /// <summary>
        /// Null by default; CloneData copies the array reference, so a clone and its original share
        /// the same array.
        /// </summary>
        [WritableValue]
        private string[] categories = null;

        [WritableValue]
        private int sortIndex = 0;
        
        /// <summary>
        /// Not auto-persisted: Save writes either the whole attribute or only its class name, and
        /// Read restores it from whichever key is present.
        /// </summary>
        private PropertyEditorAttribute editorAttribute = null;

        [WritableValue]
        private string tagValue = null;

        [WritableValue]
        private bool excludeNameInTitle = false;

        [DataMember]
        [PropertyHidden]
        public string TagValue
        {
            get { return tagValue; }
            set { tagValue = value; }
        }
        
        [DataMember]
        public string[] Categories
        {
            get { return categories; }
            set { categories = value; }
        }

        /// <summary>
        /// Stored and copied by CloneData, but CompareTo orders by Name and does not look at this
        /// value.
        /// </summary>
        [DataMember]
        public int SortIndex
        {
            get { return sortIndex; }
            set { sortIndex = value; }
        }

        /// <summary>
        /// Leaves Type null and Name empty; CloneData uses this constructor and then sets every
        /// field through its initializer.
        /// </summary>
        public DataDescription() : base()
        {
        }

        /// <summary>
        /// The other constructors funnel into this one or into the (type, name) one, and any flag
        /// not passed defaults to false.
        /// </summary>
        public DataDescription(DecisionsType type, string name, bool isList, bool canBeNull, bool isReadOnly) : this(type, name)
        {
            this.isList = isList;
            this.canBeNull = canBeNull;
            this.isReadOnly = isReadOnly;
        }

        public DataDescription(DecisionsType type, string name) : base()
        {
            this.type = type;
            this.name = name;
        }

        public DataDescription(DecisionsType type, string name, bool isList) : this(type, name, isList, false, false)
        {
        }

        public DataDescription(DecisionsType type, string name, bool isList, bool canBeNull) : this(type, name, isList, canBeNull, false)
        {
        }

        /// <summary>
        /// Wraps the CLR Type in a new QuameVex rather than going through QuameVex.Create, so each
        /// description gets its own wrapper instance.
        /// </summary>
        public DataDescription(Type type, string name) : this(new QuameVex(type), name)
        {
        }

        public DataDescription(Type type, string name, bool isList) : this(new QuameVex(type), name, isList, false, false)
        {
        }

        public DataDescription(Type type, string name, bool isList, bool canBeNull) : this(new QuameVex(type), name, isList, canBeNull, false)
        {
        }

        public DataDescription(Type type, string name, bool isList, bool canBeNull, bool isReadOnly) : this(new QuameVex(type), name, isList, canBeNull, isReadOnly)
        {
        }

        [DataMember]
        public DecisionsType Type
        {
            get { return type; }
            // A new type invalidates the cached sub-element answers, because DataUtilities
            // computes them from the type.
            set { type = value;
                ResetWritableFlags();
            }
        }

        [DataMember]
        public string FullTypeName
        {
            // The setter discards its value, so this is always derived from Type and is null when
            // Type is null.
            get { return Type?.GetTypeName(); }
            set { }
        }

        [DataMember]
        public string FormattedTypeName
        {
            get
            {
                // Returns an empty string when there is no type or its Name is null; otherwise a
                // type shown as "Customer" with IsList true gives "Customer[]".
                if (this.Type == null || Type.Name == null)
                {
                    return "";
                }

                return (this.Type).FormatName(this.IsList);
            }
            set
            {
                
            }
        }

      
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string DisplayName
        {
            get
            {
                // Computed once and then kept in the field, so changing Name afterwards does not
                // change a DisplayName that has already been read.
                if (displayName == null && Name != null)
                    displayName = GetDefaultDisplayName(Name);
                return displayName;
            }
            set
            {
                this.displayName = value;
            }
        }

        private string GetDefaultDisplayName(string name)
        {
            // Title compares against this same result to tell a default display name from a custom
            // one.
            return StringUtils.SplitCamelCaseString(name, true);
        }


        [DataMember]
        [PropertyHidden]
        public bool ExcludeNameInTitle
        {
            get { return excludeNameInTitle; }
            set { excludeNameInTitle = value; }
        }


        [DataMember]
        public string Title
        {
            get
            {
                if (!String.IsNullOrEmpty(DisplayName))
                {
                    // Adds the raw name in brackets only for a customised display name: Name
                    // "OrderTotal" with DisplayName "Total" gives "Total [OrderTotal]". If
                    // DisplayName equals Name or its default split form, or ExcludeNameInTitle is
                    // set, only DisplayName is returned.
                    if (!ExcludeNameInTitle && Name != null && DisplayName != Name && DisplayName != GetDefaultDisplayName(Name))
                        return DisplayName + " [" + Name + "]";
                    return DisplayName;
                }
                // Reached when DisplayName is null or empty; for example, when both displayName
                // and Name are null this gives an empty string.
                return Name ?? String.Empty;
            }
            set
            {
                
            }
        }

        [DataMember]
        public bool IsList
        {
            get { return isList; }
            // Clears the cached sub-element answers, since DataUtilities.HasSubElements receives
            // this whole description, including IsList.
            set { isList = value;
                ResetWritableFlags();
            }
        }

        /// <summary>
        /// Setting both caches back to null makes the next read of HasReadableSubElements or
        /// HasWritableSubElements compute them again.
        /// </summary>
        void ResetWritableFlags()
        {
            hasReadableSubElements = null;
            hasWritableSubElements = null;
        }

        /// <summary>
        /// Tri-state caches: null means not yet computed; otherwise the value is the last
        /// DataUtilities result or a value set explicitly.
        /// </summary>
        private bool? hasReadableSubElements = null;
        private bool? hasWritableSubElements = null;

        [DataMember]
        public bool CanBeNull
        {
            get { return canBeNull; }
            set { canBeNull = value; }
        }

        [DataMember]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        [DataMember]
        public bool IsSealed
        {
            get { return isSealed; }
            set { isSealed = value; }
        }

        [DataMember]
        public string NestedVariableName
        {
            get { return pathName; }
            set { pathName = value; }
        }

        /// <summary>
        /// Will determine if this object shows up in the VariableTree or DataListGrid
        /// </summary>
        [DataMember]
        [DefaultValue(true)]
        public bool DesignerSelectable
        {
            get { return !designerNotSelectable; }
            set { designerNotSelectable = !value; }
        }

        /// <summary>
        /// Will determine if this object shows up in the Mapper
        /// </summary>
        [DataMember]
        public bool IsHiddenForMapping
        {
            get { return isHiddenForMapping; }
            set { isHiddenForMapping = value; }
        }

        /// <summary>
        /// Will determine if this object shows up in the Merge
        /// </summary>
        [DataMember]
        public bool IsHiddenForMerge
        {
            get { return isHiddenForMerge; }
            set { isHiddenForMerge = value; }
        }
        
        /// <summary>
        /// Not a DataMember, so data-contract serialization leaves it out; only Save and Read carry
        /// it.
        /// </summary>
        public PropertyEditorAttribute EditorAttribute
        {
            get { return editorAttribute; }
            set { editorAttribute = value; }
        }

        /// <summary>
        /// Explicit interface form returning object; it forwards to the typed CloneData.
        /// </summary>
        object ICloneableData.CloneData()
        {
            return CloneData();
        }

        /// <summary>
        /// Shallow copy: Type, EditorAttribute and the Categories array are shared with the
        /// original. The cached sub-element flags are assigned after Type and IsList, so the reset
        /// done by those setters does not wipe them. displayName is copied through the field, so a
        /// display name not yet computed stays uncomputed.
        /// </summary>
        public DataDescription CloneData()
        {
            return new DataDescription()
            {
                 CanBeNull = this.CanBeNull,
                  IsList = this.IsList,
                  IsReadOnly = this.IsReadOnly,
                  IsSealed = this.IsSealed,
                  Name = this.Name,
                  NestedVariableName = this.NestedVariableName,
                  Type = this.Type,
                  EditorAttribute = this.EditorAttribute,
                  Categories = this.Categories,
                  SortIndex = this.SortIndex,
                  ExcludeNameInTitle = this.ExcludeNameInTitle,
                  hasReadableSubElements = this.hasReadableSubElements,
                  hasWritableSubElements = this.hasWritableSubElements,
                  displayName = this.displayName,
                  tagValue = this.tagValue,
                  isHiddenForMapping = this.isHiddenForMapping,
                  isHiddenForMerge = this.isHiddenForMerge,
                  designerNotSelectable = this.designerNotSelectable
            };
        }

        /// <summary>
        /// When no display name is passed, the clone keeps the original's displayName field. A
        /// display name already computed from the old name therefore carries over to the new name.
        /// </summary>
        public DataDescription CloneData(string name, string displayName = null)
        {
            var newVar = CloneData();
            newVar.Name = name;
            if (displayName != null)
            {
                newVar.DisplayName = displayName;
            }
            return newVar;
        }

        /// <summary>
        /// Anything that is not a DataDescription becomes null through the as cast and so compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DataDescription);
        }

        /// <summary>
        /// Display name, path, visibility flags and editor attribute are ignored. Type equality
        /// goes through object.Equals, so two QuameVex instances with the same FullName match.
        /// </summary>
        public bool Equals(DataDescription other)
        {
            if (other == null)
            {
                return false;
            }

            // Names compare ordinally and case-sensitively.
            return Equals(this.type, other.type)
                && string.Equals(this.name, other.name)
                && Equals(isList, other.isList)
                && Equals(canBeNull, other.canBeNull)
                && Equals(isReadOnly, other.isReadOnly);
        }

        /// <summary>
        /// Same comparison as Equals, but IsReadOnly is ignored.
        /// </summary>
        public bool EqualsWithoutReadonlyCheck(DataDescription other)
        {
            if(other == null)
            {
                return false;
            }

            return Equals(this.type, other.type)
                && string.Equals(this.name, other.name)
                && Equals(isList, other.isList)
                && Equals(canBeNull, other.canBeNull);
        }

        /// <summary>
        /// Narrowest variant: only type, name and IsList are compared.
        /// </summary>
        public bool EqualsWithoutNullAndReadonlyCheck(DataDescription other)
        {
            if(other == null)
            {
                return false;
            }

            return Equals(this.type, other.type)
                && string.Equals(this.name, other.name)
                && Equals(isList, other.isList);
        }

        /// <summary>
        /// Static and null-tolerant: two nulls are equal, one null is not. Adds the mapping and
        /// merge visibility flags to the Equals fields, and treats editor attributes as matching
        /// when both are null or both have the same runtime class name, whatever their property
        /// values.
        /// </summary>
        public static bool FullEqual(DataDescription a, DataDescription b)
        {
            if(a == null && b == null)
            {
                return true;
            }

            if(a == null || b == null)
            {
                return false;
            }

            bool editorAttributeEqual = (a.EditorAttribute == null && b.EditorAttribute == null) || (a.EditorAttribute != null && b.EditorAttribute != null && string.Equals(a.EditorAttribute.GetType().FullName, b.EditorAttribute.GetType().FullName));

            return Equals(a.Type, b.Type)
                && string.Equals(a.Name, b.Name)
                && Equals(a.IsList, b.IsList)
                && Equals(a.CanBeNull, b.CanBeNull)
                && Equals(a.IsReadOnly, b.IsReadOnly)
                && Equals(a.IsHiddenForMapping, b.IsHiddenForMapping)
                && Equals(a.IsHiddenForMerge, b.IsHiddenForMerge)
                && editorAttributeEqual;
        }

        /// <summary>
        /// Restores only the entries Save writes by hand, which are the editor attribute and the
        /// type.
        /// </summary>
        public void Read(ReadStream stream)
        {
            // Prefers the fully stored attribute. Otherwise it creates a fresh instance from the
            // stored class name through its parameterless constructor, so its settings are
            // defaults. An unknown class name is logged and leaves the field unchanged.
            if (stream.ContainsValue("editor_attribute"))
            {
                this.editorAttribute = stream.GetValue<PropertyEditorAttribute>("editor_attribute");
            }
            else if (stream.ContainsValue("editor_attribute_classname"))
            {
                string name = stream.GetValue<string>("editor_attribute_classname");
                Type type = TypeUtilities.FindTypeByFullName(name, true);
                if (type != null)
                {
                    this.editorAttribute = (PropertyEditorAttribute)Activator.CreateInstance(type);
                }
                else
                {
                    LogConstants.FLOW_ENGINE.Warn("Property Editor Type '{0}' was not found", name);
                }
            }

            // A bare "typeName" key without "type" is wrapped in a new QuameVex; if the lookup
            // finds nothing, the result is a QuameVex with null Name and FullName.
            if (stream.ContainsValue("typeName") && !stream.ContainsValue("type"))
            {
                string typeName = stream.GetValue<string>("typeName");
                this.type = new QuameVex(TypeUtilities.FindTypeByFullName(typeName, true));
            }
            else if (stream.ContainsValue("type"))
            {
                // Resolves the runtime class that Save stored under "type_name" and hands it to
                // GetValue together with the "type" key.
                Type defaultType = TypeUtilities.FindTypeByFullName(stream.GetValue<string>("type_name"), true);
                this.type = (DecisionsType)stream.GetValue("type", defaultType);
            }
            else
            {
                // With neither key present, the type is cleared, overwriting any value set before
                // Read.
                this.type = null;
            }
        }

        /// <summary>
        /// Writes the editor attribute whole when its class is Writable. Otherwise it writes only
        /// the class name, and only when the class has a public parameterless constructor that Read
        /// can use to recreate it. In any other case nothing is written for the attribute.
        /// </summary>
        public void Save(WriteStream stream)
        {
            if (editorAttribute != null)
            {
                if (WritableHelper.IsWritable(editorAttribute.GetType()))
                    stream.Add("editor_attribute", editorAttribute);
                else if (editorAttribute.GetType().GetConstructor(new Type[] { }) != null)
                {
                    stream.Add("editor_attribute_classname", editorAttribute.GetType().FullName);
                }
            }

            if (type != null)
            {
                // "type_name" holds the assembly-qualified name of the DecisionsType subclass
                // itself, such as QuameVex, not of the CLR type it describes.
                stream.Add("type_name", type.GetType().AssemblyQualifiedName);
                stream.Add("type", type);
            }
        }

        /// <summary>
        /// Only issues at Fatal level make the description invalid; issues at any other level do
        /// not.
        /// </summary>
        public bool IsValid()
        {
            return !(this.GetValidationIssues() ?? new ValidationIssue[0]).Any(x => x.Level == BreakLevel.Fatal);
        }

        /// <summary>
        /// A path without a dot counts as root, and so does the default empty path.
        /// </summary>
        public bool IsRoot()
        {
            return !this.NestedVariableName.Contains(".");
        }

        /// <summary>
        /// Builds a fresh list on each call. A missing type produces two issues, one of them marked
        /// breaking. A QuameVex whose CLR type cannot be resolved, or whose lookup throws, produces
        /// a breaking issue naming its FullName.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(this.Name))
            {
                issues.Add(new ValidationIssue("Name must be specified"));
            }

            if (this.Type == null)
            {
                issues.Add(new ValidationIssue("Type must be specified"));
            }
            // The comma check is raised at Fatal level, which is the level IsValid looks for.
            if (!string.IsNullOrEmpty(this.Name) && Name.Contains(","))
            {
                issues.Add(new ValidationIssue(this, "Name cannot contain a comma", "", BreakLevel.Fatal, "Name"));
            }
            if (this.Type == null)
            {
                issues.Add(new ValidationIssue(this, "Type not specified"){IsBreakingIssue = true});
            }
            else if (this.Type is QuameVex)
            {
                try
                {
                    if ((this.Type as QuameVex).ToNativeType() == null)
                    {
                        issues.Add(new ValidationIssue(this, "Could not find type: " + Type.GetTypeName()){IsBreakingIssue = true});
                    }
                }
                catch (Exception e)
                {
                   issues.Add(new ValidationIssue(this, "Could not find type: " + Type.GetTypeName(),e.ToString()){IsBreakingIssue = true});
                }
            }

            return issues.ToArray();
        }

        #region IComparable<DataDescription> Members

        /// <summary>
        /// Orders by Name using the current culture's string comparison; when either name is null,
        /// the two are treated as equal.
        /// </summary>
        public int CompareTo(DataDescription other)
        {
            if (Name == null || other.Name == null)
                return 0;

            return this.Name.CompareTo(other.Name);
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: Name "Items" with a QuameVex type named "String", with IsList and CanBeNull
            // set, gives "Items [String - List - Can Be Null]".
            sb.Append(Name).Append(" [").Append(this.Type?.GetSimpleTypeName() ?? "");
            if (this.IsList)
                sb.Append(" - List");
            if (this.CanBeNull)
                sb.Append(" - Can Be Null");
            sb.Append("]");
            return sb.ToString();
        }


        /// <summary>
        /// Casts without a type check, so an argument that is not a DataDescription throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((DataDescription)obj);
        }

        #endregion

        
        

        /// <summary>
        /// Example: typeof(int?) matches a description of Int32 only when CanBeNull is true, and
        /// typeof(string[]) matches String only when IsList is true.
        /// </summary>
        public bool CompareToType(Type type)
        {
            // Rejects nullable or array types this description cannot hold, then unwraps them to
            // their element type for the comparison.
            if (type.IsNullable() && !this.CanBeNull)
                return false;
            if (type.IsArray && !this.IsList)
                return false;
            if (type.IsNullable() || type.IsArray)
                type = type.GetInnerType();

            // A type that is neither nullable nor an array matches regardless of IsList and
            // CanBeNull, as long as it equals the native type exactly.
            return object.Equals(this.Type.GetNativeType(), type); ;
        }

        #region has sub elements
        [DataMember]
        public bool HasReadableSubElements
        {
            get
            {
                // The early returns for a missing or unresolvable type, and the catch path, return
                // false without storing it, so the check runs again on the next read.
                if (hasReadableSubElements == null)
                {
                    if (Type == null)
                    {
                        return false;
                    }

                    try
                    {
                        if (Type is QuameVex && (Type as QuameVex).GetNativeType() == null)
                        {
                            return false;
                        }

                        // Only a successful DataUtilities result is cached.
                        hasReadableSubElements = DataUtilities.HasSubElements(this, DataDescriptionType.Read);
                    }
                    catch (Exception e)
                    {
                        LogConstants.FLOW_ENGINE.Warn("cannot fetch sub type " + e.ToString());
                        return false;
                    }
                }

                return hasReadableSubElements.Value;
            }
            set
            {
                // An explicit value replaces the cache and stays until Type or IsList changes or a
                // reset method is called.
                hasReadableSubElements = value;
            }
        }

        [DataMember]
        public bool HasWritableSubElements
        {
            get
            {
                // Unlike the readable variant, the try here also covers reading the cached value,
                // and failures are logged at Debug level rather than Warn.
                try
                {
                    if (hasWritableSubElements == null)
                    {
                        if (Type == null)
                        {
                            return false;
                        }

                        if (Type is QuameVex && (Type as QuameVex).GetNativeType() == null)
                        {
                            return false;
                        }

                        hasWritableSubElements = DataUtilities.HasSubElements(this, DataDescriptionType.Write);
                    }

                    return hasWritableSubElements.Value;
                }
                catch (Exception e)
                {
                    LogConstants.FLOW_ENGINE.Debug(e, "Error finding sub elements: " + Type?.Name);
                    return false;
                }
            }
            set
            {
                hasWritableSubElements = value;
            }

        }

        /// <summary>
        /// Removes the cached readable sub properties thingy.
        /// </summary>
        public void ResetHasReadableSubElements()
        {
            this.hasReadableSubElements = null;
        }

        /// <summary>
        /// Overrides the lazy computation for readable sub-elements until the next reset.
        /// </summary>
        public void SetHasReadableSubElements(bool hasSubElements)
        {
            this.hasReadableSubElements = hasSubElements;
        }

        /// <summary>
        /// Removes the cached writable sub properties thingy.
        /// </summary>
        public void ResetHasWritableSubElements()
        {
            this.hasWritableSubElements = null;
        }

        public void SetHasWritableSubElements(bool hasSubElements)
        {
            this.hasWritableSubElements = hasSubElements;
        }
        #endregion


    }
}

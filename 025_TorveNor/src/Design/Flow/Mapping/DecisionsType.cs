/*
 * Defines serializable type descriptors used by flow mappings. DecisionsType is keyed by Name.
 * DecisionsDefinedType and its enum subclass are keyed by DefinitionId. QuameVex stores a runtime
 * Type by full name and resolves it again lazily, using static caches shared by all instances.
 * DynamicObject holds name/value pairs tagged with either a defined type or a native type name,
 * and GetDataType turns that tag back into a descriptor. The extension methods link descriptors to
 * runtime values. CanAssignValue picks the value's descriptor (its DynamicObject tag or its CLR
 * type) and leaves the actual assignability check to SelveNo.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Reflection;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// The KnownType attributes let the data contract serializer accept these concrete subclasses
    /// wherever a DecisionsType is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DecisionsDefinedType))]
    [KnownType(typeof(QuameVex) )]
    [Writable]
    public abstract class DecisionsType
    {
        /// <summary>
        /// Base equality compares only Name, with ordinal string comparison; each shown subclass
        /// overrides it with its own key.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj == null || !(obj is DecisionsType)) return false;
            return string.Equals(Name, ((DecisionsType)obj).Name);
        }
        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
        /// <summary>
        /// Two nulls are equal and null versus non-null is not; otherwise x's virtual Equals
        /// decides, so the result depends on x's runtime type.
        /// </summary>
        public static bool Equals(DecisionsType x, DecisionsType y)
        {
            if(x == null)
                return (y == null);
            return x.Equals(y);
        }

        /// <summary>
        /// Forwards to GetTypeName, so the text is DefinitionId for defined types and FullName (or
        /// "[Not Found]") for QuameVex.
        /// </summary>
        public string Descriptor
        {
            get
            {
                return this.GetTypeName();
            }
        }
        public abstract string GetTypeName();
        public abstract string GetSimpleTypeName();

        [DataMember]
        [WritableValue]
        public string Name { get; set; }
    }
    

    public static class DecisionsTypeExtensions 
    {
        /// <summary>
        /// Do not use this method to infer whether a value can be assigned.
        /// Always use the SelveNo class instead because it handles (among other things)
        /// resolving Dynamic Type Parameter resolution and things of that nature.
        /// </summary>
        public static bool CanAssignValue(this DecisionsType type, object value)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            // A null value fits every descriptor except a QuameVex that resolves to a value type.
            // For example, a QuameVex for System.Int32 rejects null while one for System.String
            // accepts it; a QuameVex that does not resolve accepts null.
            if (value == null)
            {
                var nativeType = type as QuameVex;
                if (nativeType != null)
                {
                    var native = nativeType.ToNativeType();
                    if (native != null && native.IsValueType)
                        return false;
                }

                return true;
            }
            
            Type t = value.GetType();
            // A DynamicObject carries its own descriptor, so the check uses that descriptor rather
            // than the DynamicObject CLR type; GetDataType(true) throws when neither tag resolves.
            if(value is DynamicObject)
            {
                DecisionsType actualType = ((DynamicObject)value).GetDataType(true);
                return SelveNo.IsAssignableFrom(type, actualType);
            }
            else
            {
                return SelveNo.IsAssignableFrom(type, value.GetType());
            }
        }

        [Obsolete("Use 'new QuameVex(Type type)' instead. You'll have to find your own type.")]
        public static DecisionsType GetNativeType(this string typeName)
        {
            // A null or empty name returns null without a lookup; a found type goes through the
            // QuameVex instance cache.
            return string.IsNullOrEmpty(typeName) ? null : QuameVex.Create(TypeUtilities.FindTypeByFullName(typeName, true));
        }


        public static string GetNativeTypeName(this DecisionsType type)
        {
            // An unresolved descriptor yields an empty string, not null.
            Type t = GetNativeType(type);
            return t == null ? string.Empty : t.FullName;
        }
        public static Type GetNativeType(this DecisionsType type)
        {
            return SelveNo.GetNativeType(type);
        }

        /// <summary>
        /// A null type formats as an empty name, so a null list type gives "[]". A QuameVex for
        /// System.String with isList true gives "String[]".
        /// </summary>
        public static string FormatName(this DecisionsType type, bool isList)
        {
            string result = type != null ? type.ToString() : string.Empty;
            if (isList)
                return string.Format("{0}[]", result);
            return result;
        }
    }

    [DataContract]
    [Writable]
    [KnownType(typeof(DecisionsEnumType))]
    public class DecisionsDefinedType : DecisionsType, IEquatable<DecisionsDefinedType>
    {

        /// <summary>
        /// A shared sentinel built once by the static constructor; with an empty DefinitionId its
        /// ToString returns "Decisions Defined Type".
        /// </summary>
        public static readonly DecisionsDefinedType Unknown;
        static DecisionsDefinedType()
        {
            Unknown = new DecisionsDefinedType() 
            { 
                Name = "Unknown", 
                DefinitionId = String.Empty 
            };
        }

        [DataMember]
        [WritableValue]
        public string DefinitionId { get; set; }

        /// <summary>
        /// Equality and hashing both use only DefinitionId, so descriptors with different Names but
        /// the same DefinitionId are equal and hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecisionsDefinedType);
        }
        public override int GetHashCode()
        {
            return DefinitionId == null ? 0 : DefinitionId.GetHashCode();
        }

        public override string GetTypeName()
        {
            return DefinitionId;
        }
        public override string GetSimpleTypeName()
        {
            return DefinitionId;
        }

        public bool Equals(DecisionsDefinedType other)
        {
            if(other == null)
                return false;
            return String.Equals(DefinitionId, other.DefinitionId);
        }

        public override string ToString()
        {
            if (String.IsNullOrWhiteSpace(this.DefinitionId))
                return "Decisions Defined Type";

            // Shows only the text after the last dot; for example, DefinitionId "A.B.Order" gives
            // "Defined Type (Order)".
            return String.Format("Defined Type ({0})", this.DefinitionId.Contains('.') ? this.DefinitionId.Substring(this.DefinitionId.LastIndexOf('.') + 1) : this.DefinitionId);
        }
    }

    [DataContract]
    [Writable]
    public sealed class DecisionsEnumType : DecisionsDefinedType, IEquatable<DecisionsEnumType>
    {
        /// <summary>
        /// Compares only against other DecisionsEnumType instances; a plain DecisionsDefinedType
        /// with the same DefinitionId casts to null here and is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecisionsEnumType);
        }
        public override int GetHashCode()
        {
            return DefinitionId == null ? 0 : DefinitionId.GetHashCode();
        }

        public bool Equals(DecisionsEnumType other)
        {
            if(other == null)
                return false;
            return String.Equals(DefinitionId, other.DefinitionId);
        }

        public override string ToString()
        {
            // Unlike the base class, this shows the whole DefinitionId and has no special text for
            // a blank id.
            return String.Format("Defined Enum ({0})", this.DefinitionId);
        }
    }

    [DataContract]
    [Writable]
    public sealed class QuameVex : DecisionsType, IEquatable<QuameVex>
    {
        /// <summary>
        /// The cache holds one instance per Type, so repeated Create calls hand out the same
        /// mutable object. slNames maps FullName to the value computed by the
        /// SilverlightAssemblyQualifiedName getter.
        /// </summary>
        private static SyncDictionary<Type, QuameVex> cache = new SyncDictionary<Type, QuameVex>();
        private static SyncDictionary<string, string> slNames = new SyncDictionary<string, string>();

        private string silverlightAssemblyQualifiedName = null;
        /// <summary>
        /// Holds the DataCaches.UnloadedAssemblyCount value from when cachedType was last set;
        /// ToNativeType compares against it.
        /// </summary>
        private int generation = 0;
        private Type cachedType = null;

        /// <summary>
        /// Returns the cached instance for t, or builds a new one and stores it.
        /// </summary>
        public static QuameVex Create(Type t)
        {
            QuameVex result = null;
            if(cache.TryGetValue(t, out result))
                return result;
            result = new QuameVex(t);
            cache[t] = result;
            return result;
        }

        /// <summary>
        /// Lookup order is the instance field, then null when FullName is empty, then the static
        /// slNames map, then resolving the type and asking SelveNo. The last step stores its result
        /// both on the instance and in slNames. If the type cannot be found, nothing is stored and
        /// the next read searches again.
        /// </summary>
        public string SilverlightAssemblyQualifiedName
        {
            get
            {
                if(!String.IsNullOrWhiteSpace(this.silverlightAssemblyQualifiedName))
                    return silverlightAssemblyQualifiedName;
                else if(string.IsNullOrEmpty(this.FullName))
                    return null;

                string alreadyCached = null;
                if(slNames.TryGetValue(this.FullName, out alreadyCached))
                {
                    this.silverlightAssemblyQualifiedName = alreadyCached;
                    return alreadyCached;
                }

                Type t = TypeUtilities.FindTypeByFullName(this.FullName, true);
                if(t != null)
                {
                    this.silverlightAssemblyQualifiedName = SelveNo.GetSilverlightAssemblyQualifiedName(t);
                    slNames[this.FullName] = this.silverlightAssemblyQualifiedName;
                }

                return this.silverlightAssemblyQualifiedName;
            }
            set
            {
                this.silverlightAssemblyQualifiedName = value;
            }
        }

        [DataMember]
        [WritableValue]
        public string FullName { get; set; }

        public QuameVex()
        {
        }
    
        /// <summary>
        /// Records the current UnloadedAssemblyCount so ToNativeType can reuse cachedType until
        /// that count changes; a null type leaves Name and FullName null.
        /// </summary>
        public QuameVex(Type nativeType)
        {
            this.Name = nativeType == null ? null : nativeType.Name;
            this.FullName = nativeType == null ? null : nativeType.FullName;
            this.generation = DataCaches.UnloadedAssemblyCount;
            this.cachedType = nativeType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as QuameVex);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ (FullName == null ? 0 : FullName.GetHashCode());
        }

        /// <summary>
        /// The "[Not Found]" placeholder stands in when FullName is null, as with the parameterless
        /// constructor before deserialization sets it.
        /// </summary>
        public override string GetTypeName()
        {
            return this.FullName ?? "[Not Found]";
        }
        public override string GetSimpleTypeName()
        {
            return this.Name ?? "[Not Found]";
        }

        /// <summary>
        /// Any exception from resolution counts as an invalid type instead of propagating.
        /// </summary>
        public bool IsValidNativeType()
        {
            try
            {
                return this.ToNativeType() != null;
            }
            catch
            {
                return false;
            }
        }

        public bool Equals(QuameVex other)
        {
            if(other == null)
                return false;
            return String.Equals(FullName, other.FullName);
        }

        /// <summary>
        /// The Type-to-QuameVex conversion goes through the cache and maps null to null; the
        /// reverse conversion resolves through ToNativeType.
        /// </summary>
        public static explicit operator QuameVex(Type nativeType)
        {
            if(nativeType == null)
                return null;
            return QuameVex.Create(nativeType);
        }
        public static explicit operator Type(QuameVex type)
        {
            return type == null ? null : type.ToNativeType();

        }
        /// <summary>
        /// Reuses cachedType only while UnloadedAssemblyCount still equals generation. For example,
        /// a type cached when the count was 3 is looked up again once the count reaches 4, and
        /// generation then becomes 4. A failed lookup stores null, so later calls search again.
        /// </summary>
        public Type ToNativeType()
        {
            if (string.IsNullOrEmpty(FullName))
                return null;
            
            if(this.cachedType != null)
                if(DataCaches.UnloadedAssemblyCount == this.generation)
                    return cachedType;

            var type = TypeUtilities.FindTypeByFullName(this.FullName, true);
            // The fallback searches by the alternate assembly-qualified name; reading that
            // property can itself perform another FullName lookup when nothing is cached.
            if (type == null && !String.IsNullOrWhiteSpace(this.SilverlightAssemblyQualifiedName))
                type = TypeUtilities.FindTypeByFullName(this.SilverlightAssemblyQualifiedName, true);

            this.cachedType = type;
            this.generation = DataCaches.UnloadedAssemblyCount;
            return type;
        }

        public override string ToString()
        {
            if (String.IsNullOrWhiteSpace(this.FullName))
                return "QuameVex";

            // Uses the same last-segment rule, so "System.Collections.Generic.List`1" becomes
            // "List`1".
            return this.FullName.Contains('.') ? this.FullName.Substring(FullName.LastIndexOf('.') + 1) : this.FullName;
        }

    }

    [DataContract]
    [Writable]
    public sealed class DynamicObject
    {
        private DecisionsDefinedType type = null;
        private TorveNor.ServiceLayer.Services.ContextData.DataPair[] data;

        public DynamicObject()
        { }

        internal DynamicObject(DecisionsDefinedType type)
        {
            this.Type = type;
            this.Data = new DataPair[0];
        }
        /// <summary>
        /// A defined type is stored in Type and a QuameVex only by its FullName. Any other
        /// descriptor leaves both unset, so GetDataType later throws or returns null.
        /// </summary>
        internal DynamicObject(DecisionsType t)
        {
            if (t is DecisionsDefinedType)
                this.Type = (DecisionsDefinedType)t;
            else if (t is QuameVex)
                this.NativeTypeName = ((QuameVex)t).FullName;

            this.Data = new DataPair[0];
        }


        [DataMember]
        [WritableValue]
        public DecisionsDefinedType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        [DataMember]
        [WritableValue]
        public string NativeTypeName { get; set; }

        [DataMember]
        [WritableValue]
        public DataPair[] Data
        {
            // The getter never returns null, even after null is assigned, because it substitutes
            // an empty array.
            get { return data ?? new DataPair[0]; }
            set { data = value; }
        }

        /// <summary>
        /// Type takes precedence over NativeTypeName. A native name is resolved on each call into a
        /// new QuameVex, not through the Create cache.
        /// </summary>
        public DecisionsType GetDataType(bool throwErrorOnNotFound = true)
        {
            if (this.Type != null)
                return this.Type;

            if (this.NativeTypeName != null)
            {
                Type nativeType = TypeUtilities.FindTypeByFullName(this.NativeTypeName, true);
                if (nativeType != null)
                {
                    return new QuameVex(nativeType);
                }
            }
            if(throwErrorOnNotFound)
                throw new Exception("Could not find type for dynamic object");
            return null;
        }

        /// <summary>
        /// Builds a summary like "[Name:Bob | ]". Blank values are skipped, and each value is
        /// shortened with CreateShortVariableName(25, 17). Appending stops once the builder passes
        /// 400 characters; the check happens before each entry, so the text can exceed that. A
        /// length of 1 means only "[" was written, so "No Data" is shown.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append("[");
            foreach(var d in this.Data ?? new DataPair[0])
            {
                if(sb.Length > 400) break;

                if(string.IsNullOrWhiteSpace(d.OutputValue?.ToString()))
                    continue;

                sb.Append(d.Name).Append(":").Append((d.OutputValue?.ToString() ?? "").CreateShortVariableName(25, 17)).Append(" | ");
            }
            if(sb.Length == 1)
                sb.Append("No Data");
            sb.Append("]");
            return sb.ToString();
        }
    }
}

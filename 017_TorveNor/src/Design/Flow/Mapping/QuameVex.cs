/*
 * A DecisionsType that refers to a CLR type by FullName, which is the member this class marks for
 * storage and the sole basis of its equality. The CLR Type is resolved on demand in ToNativeType
 * and cached per instance, tagged with DataCaches.UnloadedAssemblyCount, so the lookup is repeated
 * once that count changes. A static cache in Create shares one instance per Type. A second static
 * map remembers the SilverlightAssemblyQualifiedName for each FullName, and ToNativeType tries
 * that name when the FullName lookup fails.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    [DataContract]
    [Writable]
    public sealed class QuameVex : DecisionsType, IEquatable<QuameVex>, IReadComplete
    {
        /// <summary>
        /// Nothing in this class removes entries, so instances handed out by Create stay shared for
        /// every later call with the same Type.
        /// </summary>
        private static SyncDictionary<Type, QuameVex> cache = new SyncDictionary<Type, QuameVex>();
        private static SyncDictionary<string, string> slNames = new SyncDictionary<string, string>();
        private string silverlightAssemblyQualifiedName;
        /// <summary>
        /// The UnloadedAssemblyCount seen when cachedType was last set; a mismatch makes
        /// ToNativeType look the type up again.
        /// </summary>
        private int generation;
        private Type cachedType;

        /// <summary>
        /// Will Create a new object or return an existing one that was cached.
        /// </summary>
        public static QuameVex Create(Type t)
        {
            QuameVex ret = null;
            if (cache.TryGetValue(t, out ret))
            {
                return ret;
            }

            ret = new QuameVex(t);
            cache[t] = ret;
            return ret;
        }

        public string SilverlightAssemblyQualifiedName
        {
            get
            {
                // Resolution order: the instance field, then the shared slNames map keyed by
                // FullName, then a fresh type lookup whose result is stored in both. When the type
                // cannot be found, the field is returned as it is and nothing is cached.
                if (!string.IsNullOrWhiteSpace(silverlightAssemblyQualifiedName))
                {
                    return silverlightAssemblyQualifiedName;
                }

                if (string.IsNullOrEmpty(FullName))
                {
                    return null;
                }

                string tmp = null;
                if (slNames.TryGetValue(FullName, out tmp))
                {
                    silverlightAssemblyQualifiedName = tmp;
                    return tmp;
                }

                Type type = TypeUtilities.FindTypeByFullName(FullName, true);
                if (type != null)
                {
                    silverlightAssemblyQualifiedName = type.GetSilverlightAssemblyQualifiedName();
                    slNames[FullName] = silverlightAssemblyQualifiedName;
                }

                return silverlightAssemblyQualifiedName;
            }
            set
            {
                silverlightAssemblyQualifiedName = value;
            }
        }

        [DataMember]
        [WritableValue]
        public string FullName { get; set; }

        public QuameVex()
            : base()
        {
        }

        public QuameVex(Type nativeType) : base()
        {
            this.Name = nativeType?.Name;
            this.FullName = nativeType?.FullName;
            // Records the current generation, so the Type passed in is used directly until the
            // unloaded-assembly count changes.
            this.generation = DataCaches.UnloadedAssemblyCount;
            this.cachedType = nativeType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as QuameVex);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ (this.FullName == null ? 0 : this.FullName.GetHashCode());
        }

        #region IReadComplete Members

        /// <summary>
        /// After loading, aligns Name with the Name of the type resolved from FullName, so a
        /// missing or stale Name is corrected.
        /// </summary>
        public void ReadComplete()
        {
            if (this.ToNativeType() != null)
            {
                if (Name != ToNativeType()?.Name)
                {
                    Name = ToNativeType()?.Name;
                }
            }
        }

        #endregion

        public override string GetTypeName()
        {
            // Falls back to "[Not Found]" when FullName is null.
            return this.FullName ?? "[Not Found]";
        }

        public override string GetSimpleTypeName()
        {
            // Refreshes Name from the resolved type first, the same way ReadComplete does.
            if (this.ToNativeType() != null)
            {
                if (Name != ToNativeType()?.Name)
                {
                    Name = ToNativeType()?.Name;
                }
            }
            return Name ?? "[Not Found]";
        }

        public bool IsValidNativeType()
        {
            // Any exception from the lookup is turned into false.
            try
            {
                return this.ToNativeType() != null;
            }
            catch
            {
                return false;
            }
        }

        #region IEquatable<QuameVex> Members

        public bool Equals(QuameVex other)
        {
            if (other == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison, in which a null FullName equals another null
            // FullName.
            return string.Equals(this.FullName, other.FullName);
        }

        #endregion

        public static explicit operator QuameVex(Type nativeType)
        {
            if (nativeType == null)
            {
                return null;
            }
            // Goes through Create, so casting the same Type twice yields the same cached instance.
            return QuameVex.Create(nativeType);
        }

        public static explicit operator Type(QuameVex type)
        {
            return type?.ToNativeType();
        }

        /// <summary>
        /// Example: an instance built from a Type at generation 3 returns that Type directly while
        /// the count stays 3. Once the count becomes 4, FullName is looked up again and the result
        /// is stored with generation 4. A null result is looked up again on every call.
        /// </summary>
        public Type ToNativeType()
        {
            if (string.IsNullOrEmpty(FullName))
            {
                return null;
            }

            if (this.cachedType != null && DataCaches.UnloadedAssemblyCount == this.generation)
            {
                return this.cachedType;
            }

            Type result = TypeUtilities.FindTypeByFullName(this.FullName, true);
            // The Silverlight name is tried only when the FullName lookup fails, and reading it
            // may itself perform a FullName lookup.
            if (result == null && !string.IsNullOrWhiteSpace(SilverlightAssemblyQualifiedName))
            {
                result = TypeUtilities.FindTypeByFullName(this.SilverlightAssemblyQualifiedName, true);
            }
            this.cachedType = result;
            this.generation = DataCaches.UnloadedAssemblyCount;
            return result;
        }

        public override string ToString()
        {
            // Example: FullName "System.String" gives "String"; a name without a dot is returned
            // whole; a null or blank FullName gives "QuameVex".
            if (string.IsNullOrWhiteSpace(this.FullName))
            {
                return "QuameVex";
            }
            if (!this.FullName.Contains("."))
            {
                return this.FullName;
            }
            return this.FullName.Substring(this.FullName.LastIndexOf(".") + 1);
        }
    }
}

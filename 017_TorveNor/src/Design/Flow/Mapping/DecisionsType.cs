/*
 * Abstract base for named data types. By default, two instances are equal when their Name strings
 * match, whatever their concrete subclass. Subclasses supply the full and simple type names, and
 * Descriptor exposes the full one.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Base class for data types, identified by name.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DecisionsDefinedType))]
    [KnownType(typeof(QuameVex))]
    [ConfigurationStorage.Attributes.Writable()]
    public abstract class DecisionsType
    {
        [DataMember]
        [ConfigurationStorage.Attributes.WritableValue()]
        public string Name { get; set; }

        public abstract string GetTypeName();
        public abstract string GetSimpleTypeName();

        public override bool Equals(Object obj)
        {
            if (obj == null || !(obj is DecisionsType))
            {
                return false;
            }

            return string.Equals(this.Name, ((DecisionsType)obj).Name);
        }

        public override int GetHashCode()
        {
            return (this.Name != null) ? this.Name.GetHashCode() : 0;
        }

        /// <summary>
        /// Treats two nulls as equal; otherwise it dispatches to x's virtual Equals, so a
        /// DecisionsDefinedType x compares by DefinitionId instead of Name.
        /// </summary>
        public static bool Equals(DecisionsType x, DecisionsType y)
        {
            if (x == null)
            {
                return y == null;
            }
            return x.Equals(y);
        }

        public string Descriptor
        {
            get { return GetTypeName(); }
        }

    }
}

/*
 * Describes a complex type identified by its DefinitionId. That id drives equality, hashing, both
 * type-name methods and the display text, and the inherited Name is ignored when comparing. The
 * shared Unknown instance has an empty id.
 */
using System;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// A DecisionsDefinedType represents a Complex Type class within the Decisions Type System.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [ConfigurationStorage.Attributes.Writable()]
    [System.Runtime.Serialization.KnownType(typeof(DecisionsEnumType))]
    public class DecisionsDefinedType : DecisionsType, IEquatable<DecisionsDefinedType>
    {
        public static readonly DecisionsDefinedType Unknown;

        [System.Runtime.Serialization.DataMember]
        [ConfigurationStorage.Attributes.WritableValue()]
        public string DefinitionId { get; set; }

        static DecisionsDefinedType()
        {
            Unknown = new DecisionsDefinedType { Name = "Unknown", DefinitionId = string.Empty };
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DecisionsDefinedType);
        }

        public override int GetHashCode()
        {
            // Hashes the same field that Equals compares, so equal instances share a hash code; a
            // null id hashes to 0.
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
            if (other == null)
            {
                return false;
            }

            // Name is not compared, so two instances with the same id but different names are
            // equal.
            return String.Equals(this.DefinitionId, other.DefinitionId);
        }

        public override string ToString()
        {
            // Unknown takes this branch because its id is empty.
            if (string.IsNullOrWhiteSpace(DefinitionId))
            {
                return "Decisions Defined Type";
            }
            else
            {
                // Shows only the text after the last dot, so "A.B.Customer" gives "Defined Type
                // (Customer)"; an id with no dot is shown whole.
                return string.Format("Defined Type ({0})", (DefinitionId.Contains(".") ? DefinitionId.Substring(DefinitionId.LastIndexOf(".")+1) : DefinitionId));
            }
        }
    }
}

/*
 * Gives a defined enum type value equality based on its DefinitionId. Two instances are equal
 * exactly when their DefinitionId strings match ordinally, and the hash code uses the same key, so
 * equal instances hash alike in sets and dictionaries.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable]
    [DataContract]
    public sealed class DecisionsEnumType : DecisionsDefinedType, IEquatable<DecisionsEnumType>
    {
        public override bool Equals(object obj)
        {
            return Equals(obj as DecisionsEnumType);
        }

        public override int GetHashCode()
        {
            // A null DefinitionId hashes to 0, and two instances whose DefinitionIds are both null
            // compare equal.
            return DefinitionId == null ? 0 : DefinitionId.GetHashCode();
        }

        public bool Equals(DecisionsEnumType other)
        {
            if (other == null) return false;
            return string.Equals(DefinitionId, other.DefinitionId);
        }

        public override string ToString()
        {
            return string.Format("Defined Enum ({0})", DefinitionId);
        }
    }
}

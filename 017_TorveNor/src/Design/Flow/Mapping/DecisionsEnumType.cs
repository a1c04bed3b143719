/*
 * An enum-backed DecisionsDefinedType whose identity is its DefinitionId: two instances are equal
 * when their DefinitionIds match ordinally, with null matching null, and the hash code is derived
 * from the same value.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    [DataContract]
    [Writable]
    public sealed class DecisionsEnumType : DecisionsDefinedType, IEquatable<DecisionsEnumType>
    {
        public override bool Equals(object obj)
        {
            return Equals(obj as DecisionsEnumType);
        }

        /// <summary>
        /// Derives the hash from DefinitionId alone, so equal instances get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DefinitionId == null ? 0 : this.DefinitionId.GetHashCode();
        }

        #region IEquatable<DecisionsEnumType> Members

        /// <summary>
        /// Compares only DefinitionId; anything else inherited from DecisionsDefinedType is
        /// ignored.
        /// </summary>
        public bool Equals(DecisionsEnumType other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(this.DefinitionId, other.DefinitionId);
        }

        #endregion

        /// <summary>
        /// A null DefinitionId gives "Defined Enum ()".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Defined Enum ({0})", this.DefinitionId);
        }
    }
}

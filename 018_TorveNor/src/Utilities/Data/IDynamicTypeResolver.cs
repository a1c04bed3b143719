/*
 * Contract that maps a DecisionsType to DefinedTypeMetadata and a DecisionsEnumType to a string
 * array.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    public interface IDynamicTypeResolver
    {
        DefinedTypeMetadata Resolve(DecisionsType type);

        string[] Resolve(DecisionsEnumType enumType);
    }
}

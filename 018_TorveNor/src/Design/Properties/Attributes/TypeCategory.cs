/*
 * Category filter for types: any type, entity types or enum types.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public enum TypeCategory
    {
        AllType,

        // Type categories
        EntityType,
        EnumType,
    }
}

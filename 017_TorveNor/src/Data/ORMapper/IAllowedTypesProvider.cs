/*
 * Supplies a list of allowed Types for the object-relational mapper.
 */
using System;

namespace TorveNor.Data.ORMapper
{

    public interface IAllowedTypesProvider
    {
        Type[] GetAllowedTypes();
    }

}

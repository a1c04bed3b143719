/*
 * Compares ORM entities by their primary key value, ignoring case, so that sets and dictionaries
 * treat rows with the same key as one.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Utilities
{
    public class ORMEntityComparer : EqualityComparer<IORMEntity>
    {
        public override bool Equals(IORMEntity x, IORMEntity y)
        {
            // The key is read from each object through its primary key field attribute, and the
            // two keys are compared ordinal and case-insensitive.
            return String.Equals(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(x), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(y), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode(IORMEntity obj)
        {
            // The hash is taken from the same primary key string that Equals compares.
            return ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj).GetHashCode();
        }
    }
}

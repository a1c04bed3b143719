/*
 * Equality comparer for table descriptions: two nulls are equal, a single null is unequal, and
 * otherwise DBTableInfo.Equals decides.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Data.DataTypes
{
    public class DBTableInfoComparer : IEqualityComparer<DBTableInfo>
    {
        public bool Equals(DBTableInfo x, DBTableInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public int GetHashCode(DBTableInfo obj)
        {
            if (obj == null) return 0;
            // XORs the three name hashes, using 0 for each null name. Unlike
            // DBTableInfo.GetHashCode, the order of the names does not affect the result.
            return (obj.TableName == null ? 0 : obj.TableName.GetHashCode()) ^ (obj.SchemaName == null ? 0 : obj.SchemaName.GetHashCode()) ^ (obj.DatabaseName == null ? 0 : obj.DatabaseName.GetHashCode());
        }
    }
}

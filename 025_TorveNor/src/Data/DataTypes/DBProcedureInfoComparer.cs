/*
 * Equality comparer for procedure descriptions that deals with null arguments itself and otherwise
 * defers to DBProcedureInfo.Equals.
 */
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{
    public class DBProcedureInfoComparer : IEqualityComparer<DBProcedureInfo>
    {
        public bool Equals(DBProcedureInfo x, DBProcedureInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.Equals(y);
        }

        public int GetHashCode(DBProcedureInfo obj)
        {
            if (obj == null) return 0;
            // SpecificName is left out, so equal instances still get equal hashes. All three names
            // must be non-null here.
            return obj.ProcedureName.GetHashCode() ^ obj.SchemaName.GetHashCode() ^ obj.DatabaseName.GetHashCode();
        }
    }
}

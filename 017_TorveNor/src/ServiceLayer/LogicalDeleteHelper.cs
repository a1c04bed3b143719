/*
 * Builds the filter that keeps rows that are not logically deleted: the deleted column is false or
 * null.
 */
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor.ServiceLayer
{
    public static class LogicalDeleteHelper
    {
        public static OrWhereSet GetDeletedWhere(string tableName = null)
        {
            // An empty name counts as no table and gives an unqualified column. Otherwise
            // ORMHelper qualifies the column with tableName.
            if (String.IsNullOrEmpty(tableName))
            {
                return new OrWhereSet(
                            new FieldWhereCondition(ORMHelper.GetSafeFieldName("deleted"), QueryMatchType.Equals, false),
                            new FieldWhereCondition(ORMHelper.GetSafeFieldName("deleted"), QueryMatchType.IsNull, true)
                        );
            }
            else
            { 
                return new OrWhereSet(
                            new FieldWhereCondition(ORMHelper.GetSafeFieldName(tableName, "deleted"), QueryMatchType.Equals, false),
                            new FieldWhereCondition(ORMHelper.GetSafeFieldName(tableName, "deleted"), QueryMatchType.IsNull, true)
                        );
            }
        }
    }
}

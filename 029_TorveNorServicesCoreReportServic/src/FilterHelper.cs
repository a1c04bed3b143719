/*
 * Reads the distinct non-null values of one column and returns them cast to a type the caller
 * chooses. The column's table can be given by name or by a mapped entity type. The type overload
 * looks up the table name from the ORM entity attribute and then hands off to the name overload,
 * which builds and runs the distinct query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService
{
    internal class FilterHelper
    {
        /// <summary>
        /// Gets a list of values of a specific type for a specific field in a specific table
        /// </summary>
        public static T[] FetchDistinctValuesFromTable<T>(string tableName, string fieldName)
        {
            SimpleSelectStatement select = new SimpleSelectStatement(tableName);
            select.Distinct = true;
            select.Fields.Add(fieldName);
            DynamicORM orm = new DynamicORM();
            DataSet ds = orm.RunQuery(select);

            List<T> values = new List<T>();
            if (ds != null)
            {
                // Only the first result table is read, and null cells are skipped. The cast is an
                // unboxing cast, so it throws if the stored value's type is not exactly T.
                foreach (DataRow row in ds.Tables[0].Rows)
                    if (!row.IsNull(fieldName))
                        values.Add((T)row[fieldName]);
            }
            // When the query gives back no data set, the result is an empty array rather than
            // null.
            return values.ToArray();
        }

        public static T[] FetchDistinctValuesFromTable<T>(Type tableType, string fieldName)
        {
            ORMEntityAttribute attr = ORMEntityAttribute.Of(tableType);
            string tableName = attr.GetTableName(tableType);
            return FetchDistinctValuesFromTable<T>(tableName, fieldName);
        }
    }
}

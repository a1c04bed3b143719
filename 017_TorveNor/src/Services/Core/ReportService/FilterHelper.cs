using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Data;

namespace TorveNor.Services.Core.ReportService
{
    class FilterHelper
    {
        /// <summary>
        /// Returns the distinct non-null values of one column. A cell that does not hold a T throws
        /// InvalidCastException at the cast.
        /// </summary>
        public static T[] FetchDistinctValuesFromTable<T>(string tableName, string fieldName)
        {
            // We only want distinct values for the field we specify
            SimpleSelectStatement sss = new SimpleSelectStatement(tableName);
            sss.Distinct = true;
            sss.Fields.Add(fieldName);

            DynamicORM session = new DynamicORM();

            // Query the DB to get the DataSet that should contain rows.

            DataSet ds = session.RunQuery(sss);

            List<T> resultObjects = new List<T>();

            // A null DataSet gives an empty array. When the DataSet is not null, the code assumes
            // it has at least one table.
            if (ds != null)
            {
                // Iterate the rows of the first table, skipping null values
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull(fieldName))
                        resultObjects.Add((T)dr[fieldName]);
                }
            }

            return resultObjects.ToArray();
        }

        /// <summary>
        /// Resolves the table name from the ORM entity attribute of tableType, then runs the string
        /// overload.
        /// </summary>
        public static T[] FetchDistinctValuesFromTable<T>(Type tableType, string fieldName)
        {
            string tableName = ORMEntityAttribute.Of(tableType).GetTableName(tableType);

            return FetchDistinctValuesFromTable<T>(tableName, fieldName);
        }
    }
}

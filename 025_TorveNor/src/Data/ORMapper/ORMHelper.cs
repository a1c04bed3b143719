/*
 * Static helpers the ORM uses while building and post-processing SQL commands. They map null to
 * DBNull and back, join where conditions, build typed command parameters through field converters,
 * generate parameter names from a command sequence, and trim or de-duplicate the first table of a
 * DataSet in memory. A parameter value goes through GetDbParamValue, then a converter lookup by
 * runtime type, then SetupParameterType, then ConvertParameterValue. RowComparer provides the
 * column-by-column row equality that DataSetDistinct relies on.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Data.ORMapper
{
    internal static class ORMHelper
    {
        private static Log log = new Log("ORM");
        /// <summary>
        /// The leading and trailing spaces let it be appended directly after other SQL text.
        /// </summary>
        internal const string WhereKeyWord = " where ";

        internal static object GetDbParamValue(object value)
        {
            if (value == null)
                return DBNull.Value;

            return value;
        }

        /// <summary>
        /// Converts a list of where conditions so that they can be appended to an SQL statement
        /// </summary>
        /// <param name="whereSets">Where conditions to convert</param>
        /// <param name="driver">The driver used to reference database-specific features</param>
        /// <param name="includeWhereKeyword">Whether or not the where-string should include the "where" keyword. When converting only a part of the full "where" statement, this can be set to false.</param>
        /// <returns>A SQL-ready string containing the converted where statement</returns>
        internal static string GetWhereString(WhereCondition[] whereSets, IORMDatabaseInterface driver, bool includeWhereKeyword, ORMCommandSequence sequence)
        {
            string strRet = string.Empty;
            List<string> orClauses = new List<string>();

            // Conditions that produce null or empty text are dropped, and the rest are joined with
            // " and ". For example, three sets giving "a=1", "" and "b=2" produce " where a=1 and
            // b=2". If every set is empty, the result is an empty string even when the keyword was
            // requested.
            foreach (WhereCondition set in whereSets)
            {
                string whereClause = set.GetWhereString(driver, sequence);
                if (!string.IsNullOrEmpty(whereClause))
                    orClauses.Add(whereClause);
            }
            if (orClauses.Count > 0)
            {
                strRet = string.Join(" and ", orClauses.ToArray());
                if (includeWhereKeyword)
                    strRet = WhereKeyWord + strRet;
            }
            return strRet;
        }

        /// <summary>
        /// Gets the value from a DB object. If src == DBNull gets null, otherwise gets src
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        internal static object GetValue(object value)
        {
            if (value == System.DBNull.Value)
                return null;
            return value;
        }

        
        /// <summary>
        /// Example: type N.Foo with id "7" gives "N.Foo_7".
        /// </summary>
        internal static string GetObjectKey(Type type, string id)
        {
            return type.FullName + "_" + id;
        }

        static object seqLock = new object();
        static ulong sequence = 0;
        /// <summary>
        /// Process-wide counter guarded by a lock; the first call returns 1. After ulong.MaxValue
        /// it returns 0, then continues 1, 2, and so on.
        /// </summary>
        internal static ulong GetNextSequence()
        {
            lock (seqLock)
            {
                if (sequence == ulong.MaxValue)
                    sequence = 0;
                else
                    ++sequence;
                return sequence;
            }
        }

        /// <summary>
        /// Makes a dataset in memory distinct
        /// </summary>
        /// <param name="ds">The dataset to distinct-ize</param>
        /// <param name="top">Number of items to cap it at after turning distinct. Pass null if you don't want to cut it off</param>
        internal static void DataSetDistinct(DataSet ds, int? top)
        {
            List<DataRow> newRows = new List<DataRow>();
            DataTable dt = ds.Tables[0];

            // add distinct "copied" rows to the list
            foreach (DataRow row in dt.AsEnumerable().Distinct(new RowComparer()))
            {
                // The copies are needed because Rows.Clear below removes the source rows. NewRow
                // creates detached rows with the table's schema, which can then be added back.
                DataRow copiedRow = dt.NewRow();
                copiedRow.BeginEdit();
                copiedRow.ItemArray = row.ItemArray;
                newRows.Add(copiedRow);
                copiedRow.EndEdit();
            }

            dt.Rows.Clear();

            if (top != null)
            {
                // Example: with 10 distinct rows and top 3, the first three are kept; with top 0
                // the table ends up empty.
                for (int i = 0; i < newRows.Count && i < top.Value; i++)
                    dt.Rows.Add(newRows[i]);
            }
            else
            {
                foreach (DataRow newRow in newRows)
                    dt.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Uses the same copy, clear and re-add approach, keeping only the first top rows in table
        /// order; if top exceeds the row count, every row is kept.
        /// </summary>
        internal static void DataSetLimit(DataSet ds, int top)
        {
            List<DataRow> newRows = new List<DataRow>();
            DataTable dt = ds.Tables[0];

            // add "copied" rows to the list
            foreach (DataRow row in dt.AsEnumerable().Take(top))
            {
                DataRow copiedRow = dt.NewRow();
                copiedRow.BeginEdit();
                copiedRow.ItemArray = row.ItemArray;
                newRows.Add(copiedRow);
                copiedRow.EndEdit();
            }

            dt.Rows.Clear();

            foreach (DataRow newRow in newRows)
                dt.Rows.Add(newRow);
        }

        internal static IDataParameter BuildParameter(IDbCommand command, string name, object value, IORMDatabaseInterface driver)
        {
            return BuildParameter(command, name, value, null, driver);
        }

        /// <summary>
        /// Dots are stripped from the name. A converter is looked up from the value's runtime type
        /// only when none was passed and the value is not null. Null becomes DBNull, and when no
        /// converter applies the value is passed through unchanged.
        /// </summary>
        internal static IDataParameter BuildParameter(IDbCommand command, string name, object value, IORMFieldConverter overrideConverter, IORMDatabaseInterface driver)
        {
            name = name.Replace(".", "");
            IDataParameter param = command.CreateParameter();
            param.ParameterName = name;

            value = GetDbParamValue(value);

            if (value != null && value != DBNull.Value && overrideConverter == null)
            {
                overrideConverter = driver.GetMappingConverter(value.GetType());
            }

            if (overrideConverter != null)
                overrideConverter.SetupParameterType(param);
            // Passing true skips repeating the DBNull mapping and converter lookup that were just
            // done above.
            param.Value = GetParameterValueHonoringConverter(value, driver, overrideConverter, true);

            return param;
        }

        /// <summary>
        /// When called directly, it applies the same null-to-DBNull mapping and converter lookup as
        /// BuildParameter, then lets the converter transform the value.
        /// </summary>
        internal static object GetParameterValueHonoringConverter(object value, IORMDatabaseInterface driver, IORMFieldConverter overrideConverter, bool skipDBNullAndConverterChecks = false)
        {
            if (!skipDBNullAndConverterChecks)
            {
                value = GetDbParamValue(value);

                if (value != null && value != DBNull.Value && overrideConverter == null)
                {
                    overrideConverter = driver.GetMappingConverter(value.GetType());
                }
            }

            if (overrideConverter != null)
            {
                return overrideConverter.ConvertParameterValue(value);
            }
            else
            {
                return value;
            }
        }
        internal static string GetParameterNameForField(IORMDatabaseInterface driver, string fieldName,ORMCommandSequence sequence)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");
            if (!driver.DoesSupportNamedParameter)
                return "?";
            string prefix = driver.QuotePrefix;
            string suffix = driver.QuoteSuffix;
            string col = fieldName.Replace(".", "_").Replace("-", "_").Replace(" ", "_");
            if (!string.IsNullOrEmpty(prefix))
                col = col.Replace(prefix, "");
            if (!string.IsNullOrEmpty(suffix))
                col = col.Replace(suffix, "");
            string i = sequence.GetNextSequence().ToString();
            string p = driver.ParameterPrefix + col + i;
            if (p.Length > driver.MaxLengthIndetifier)
            {
                // The column part is cut so that prefix, column and sequence digits fill exactly
                // MaxLengthIndetifier, keeping the numeric suffix that makes names distinct.
                // Example: limit 30, a one-character prefix and "12" keep the first 27 column
                // characters.
                int im = driver.MaxLengthIndetifier - driver.ParameterPrefix.Length - i.Length;
                p = driver.ParameterPrefix + col.Remove(im) + i;
            }
            return p;
        }
    }

    public class RowComparer : IEqualityComparer<DataRow>
    {
        /// <summary>
        /// Rows match only if they have the same number of columns and every column pair is equal
        /// by Equals, so DBNull matches DBNull.
        /// </summary>
        public bool Equals(DataRow x, DataRow y)
        {
            if (x == y) return true;
            else if (x == null || y == null) return false;
            else if (x.ItemArray.Length != y.ItemArray.Length) return false;

            int length = x.ItemArray.Length;
            int elemIndex = 0;
            while (elemIndex < x.ItemArray.Length && x[elemIndex].Equals(y[elemIndex])) ++elemIndex;
            return elemIndex == length;
        }

        public int GetHashCode(DataRow row)
        {
            if (row == null) return 0;
            // XOR all item's hash code
            int hash = 1;
            // XOR of the item hashes starting from 1, so equal rows give equal hashes and column
            // order does not change the result.
            foreach (object item in row.ItemArray) hash ^= item.GetHashCode();
            return hash;
        }
    }
}

/*
 * Static helpers that the ORM uses to build and run SQL. FetchIDs reads ids from a select inside a
 * transaction. The name helpers quote through the global driver. GetWhereString joins conditions
 * with "and", and BuildParameter and GetParameterNameForField create named, converter-aware
 * parameters. DataSetDistinct and DataSetLimit trim the first table of a DataSet in place, and
 * RowComparer supplies the value equality that the distinct step needs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections;


namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// This class is intended for internal framework used only. It contains only as helper method.
    /// Use it on your own riks
    /// </summary>
    internal static class ORMHelper
    {
        private static Log log = new Log("ORM");

        internal const string WhereKeyWord = " where ";

        /// <summary>
        /// Opens a Chaos-isolation transaction, reads the first column of each row as a string and
        /// drops nulls and repeats, so ids a, b, a, DBNull give [a, b]. Any exception, including a
        /// failed string cast on a non-string column, rolls back and is rethrown.
        /// </summary>
        internal static List<string> FetchIDs(IORM orm, SimpleSelectStatement select)
        {
            List<string> ret = new List<string>();
            ConnectionInfo ci = ((IDatabaseServer)orm).StartTransaction(IsolationLevel.Chaos, "FetchIDs");
            try
            {
                using (IDataReader dr = select.GetQueryResult(ci.ReadConnection, DynamicORM.DatabaseDriver))
                {
                    while (dr.Read())
                    {
                        string id = (string)ORMHelper.GetValue(dr[0]);
                        if (id != null && !ret.Contains(id)) ret.Add(id);
                    }
                }
                ((IDatabaseServer)orm).Commit("FetchIDs");
            }
            catch
            {
                ((IDatabaseServer)orm).Rollback("FetchIDs");
                throw;
            }

            return ret;
        }

        /// <summary>
        /// These name helpers all delegate to the static DynamicORM.DatabaseDriver, so they use
        /// whichever driver is set when they are called.
        /// </summary>
        internal static string GetSafeTableName(string tableName)
        {
            return DynamicORM.DatabaseDriver.GetSafeTableName(tableName, false);
        }

        internal static string GetSafeFieldName(string fieldName)
        {
            return DynamicORM.DatabaseDriver.GetSafeFieldName(fieldName, false);
        }

        internal static string GetSafeFieldName(string tableName, string fieldName)
        {
            return DynamicORM.DatabaseDriver.GetSafeFieldName(tableName, fieldName, false, false);
        }

        internal static IORMFieldConverter GetKeyFieldConverter()
        {
            return new KeyFieldConverter();
        }


        /// <summary>
        /// ADO.NET parameters need DBNull.Value rather than null; GetValue below does the reverse
        /// mapping for values that are read back.
        /// </summary>
        internal static object GetDbParamValue(object value)
        {
            if (value == null) return DBNull.Value;
            return value;
        }

        /// <summary>
        /// Conditions that render empty are skipped. With no remaining conditions the result is
        /// empty, even when includeWhereKeyword is set. For example, "a=1", "" and "b=2" give "
        /// where a=1 and b=2".
        /// </summary>
        internal static string GetWhereString(WhereCondition[] whereSets, DatabaseDrivers.IORMDatabaseInterface driver, bool includeWhereKeyword, ORMCommandSequence sequence)
        {
            string ret = string.Empty;
            List<string> list = new List<string>();
            foreach (WhereCondition cond in whereSets)
            {
                string whereClause = cond.GetWhereString(driver, sequence);
                if (!string.IsNullOrEmpty(whereClause)) list.Add(whereClause);
            }
            if (list.Count > 0)
            {
                ret = string.Join(" and ", list.ToArray());
                if (includeWhereKeyword) ret = WhereKeyWord + ret;
            }
            return ret;
        }

        internal static object GetValue(object value)
        {
            if (value == DBNull.Value) return null;
            return value;
        }

        /// <summary>
        /// Builds the key from the type's full name, so type TorveNor.X with id 42 gives
        /// "TorveNor.X_42".
        /// </summary>
        internal static string GetObjectKey(Type type, string id)
        {
            return type.FullName + "_" + id;
        }

        private static ulong sequence = 0;
        private static object seqLock = new object();

        /// <summary>
        /// The lock makes the counter safe across threads. The first call returns 1, and the call
        /// after ulong.MaxValue returns 0.
        /// </summary>
        internal static ulong GetNextSequence()
        {
            lock (seqLock)
            {
                sequence = (sequence == ulong.MaxValue) ? 0u : ++sequence;
                return sequence;
            }
        }

        /// <summary>
        /// Works only on Tables[0]. A null top keeps every distinct row, and a top of 0 or less
        /// keeps none.
        /// </summary>
        internal static void DataSetDistinct(DataSet ds, int? top)
        {
            List<DataRow> distinctList = new List<DataRow>();
            DataTable table = ds.Tables[0];
            foreach (DataRow row in table.AsEnumerable().Distinct(new RowComparer()))
            {
                // Copies go into new rows because table.Rows.Clear below discards the originals.
                DataRow d = table.NewRow();
                d.BeginEdit();
                d.ItemArray = row.ItemArray;
                distinctList.Add(d);
                d.EndEdit();
            }

            table.Rows.Clear();
            if (top != null)
            {
                for (int i = 0; i < distinctList.Count; i++)
                {
                    if (i >= top.Value) break;
                    table.Rows.Add(distinctList[i]);
                }
            }
            else
            {
                foreach (DataRow dr in distinctList)
                {
                    table.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Keeps the first top rows of Tables[0] by rebuilding the table from copies; a top of 0 or
        /// less empties it.
        /// </summary>
        internal static void DataSetLimit(DataSet ds, int top)
        {
            List<DataRow> distinctList = new List<DataRow>();
            DataTable table = ds.Tables[0];
            foreach (DataRow row in table.AsEnumerable().Take(top))
            {
                DataRow d = table.NewRow();
                d.BeginEdit();
                d.ItemArray = row.ItemArray;
                distinctList.Add(d);
                d.EndEdit();
            }

            table.Rows.Clear();
            foreach (DataRow dr in distinctList)
            {
                table.Rows.Add(dr);
            }
        }


        internal static IDataParameter BuildParameter(IDbCommand command, string name, object value, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            return BuildParameter(command, name, value, null, driver);
        }

        /// <summary>
        /// Dots are removed from the name, so "t.Name" becomes "tName". If no converter is passed
        /// and the value is not null, the driver picks a converter from the value's runtime type.
        /// That converter sets the parameter type and converts the value.
        /// </summary>
        internal static IDataParameter BuildParameter(IDbCommand command, string name, object value, IORMFieldConverter overrideConverter, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            name = name.Replace(".", "");
            IDataParameter param = command.CreateParameter();
            param.ParameterName = name;
            value = ORMHelper.GetDbParamValue(value);


            if (value != null && value != DBNull.Value && overrideConverter == null)
            {
                overrideConverter = driver.GetMappingConverter(value.GetType());
            }

            if (overrideConverter != null)
            {
                overrideConverter.SetupParameterType(param);
            }

            // Passes true because the DBNull mapping and the converter lookup were already done
            // above.
            param.Value = GetParameterValueHonoringConverter(value, driver, overrideConverter, true);


            return param;
        }

        /// <summary>
        /// Null becomes DBNull.Value and, unless one is passed, a converter is looked up by runtime
        /// type. Without any converter the value is returned unchanged.
        /// </summary>
        internal static object GetParameterValueHonoringConverter(object value, TorveNor.Data.ORMapper.DatabaseDrivers.IORMDatabaseInterface driver, IORMFieldConverter overrideConverter, bool skipDBNullAndConverterChecks = false)
        {
            if (!skipDBNullAndConverterChecks)
            {
                value = ORMHelper.GetDbParamValue(value);

                if (value != null && value != DBNull.Value && overrideConverter == null)
                {
                    overrideConverter = driver.GetMappingConverter(value.GetType());
                }
            }
                        
            if (overrideConverter != null)
            {
                value = overrideConverter.ConvertParameterValue(value);
            }

            return value;
        }

        internal static string GetParameterNameForField(DatabaseDrivers.IORMDatabaseInterface driver, string fieldName, ORMCommandSequence sequence)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }

            if (!driver.DoesSupportNamedParameter)
            {
                return "?";
            }

            string prefix = driver.QuotePrefix;
            string suffix = driver.QuoteSuffix;
            string originalVariableNameWithoutTableName = fieldName.Replace(".", "_").Replace("-", "_").Replace(" ", "_");
            if (!String.IsNullOrEmpty(prefix))
            {
                originalVariableNameWithoutTableName = originalVariableNameWithoutTableName.Replace(prefix, "");
            }

            if (!String.IsNullOrEmpty(suffix))
            {
                originalVariableNameWithoutTableName = originalVariableNameWithoutTableName.Replace(suffix, "");
            }

            string sequenceCopy = sequence.GetNextSequence().ToString();
            string finalVariableNameWithPrefix = driver.ParameterPrefix + originalVariableNameWithoutTableName + sequenceCopy;
            if (finalVariableNameWithPrefix.Length > driver.MaxLengthIndetifier)
            {
                // Trim the name so that prefix, name and sequence fit the maximum identifier length
                int trimAt = driver.MaxLengthIndetifier - driver.ParameterPrefix.Length - sequenceCopy.Length;
                // For example, with a maximum of 10, prefix "@" and sequence "12", trimAt is 7 and
                // "customer_name" becomes "@custome12".
                finalVariableNameWithPrefix = driver.ParameterPrefix + originalVariableNameWithoutTableName.Remove(trimAt) + sequenceCopy;
            }

            return finalVariableNameWithPrefix;
        }
    }


    /// <summary>
    /// Rows are equal when they are the same reference, or when they have the same column count and
    /// every pair of values matches by Equals. Because DBNull.Value is a single instance, null
    /// columns match each other.
    /// </summary>
    public class RowComparer :
        IEqualityComparer<DataRow>
    {

        public bool Equals(DataRow x, DataRow y)
        {
            if (x == y) return true;
            if (x == null || y == null) return false;
            if (x.ItemArray.Length != y.ItemArray.Length) return false;
            int length = x.ItemArray.Length;
            int i = 0;
            // The loop stops at the first mismatch, so i reaches length only when every column
            // matched. Boxed values of different types, such as 1 and 1L, do not match.
            for (; i < x.ItemArray.Length && x[i].Equals(y[i]); i++) ;
            return i == length;
        }

        public int GetHashCode(DataRow row)
        {
            if (row == null)
            {
                return 0;
            }
            int result = 1;

            foreach (object item in row.ItemArray)
            {
                // XOR does not depend on column order, so equal rows always hash alike. Two equal
                // values cancel out, so a row of (5, 5) hashes to 1.
                result ^= item.GetHashCode();
            }

            return result;
        }
    }
}

/*
 * Finds type mismatches between the values used in WHERE and JOIN conditions and the real column
 * types in the database, and writes each mismatch to the log. LogCheckFieldsTypes is the entry
 * point: it collects the tables and condition sets from a simple or composite select.
 * CheckFieldTypesInWhereClause then walks the conditions, DefineTableAliasAndFieldName resolves
 * each qualified field name to a table, and LogCheckTypes compares the column's real type with the
 * one the condition uses through the driver's synonym check. Column types are cached per table in
 * a static dictionary shared by all callers, filled either from mapped table structures or lazily
 * from the driver's column info. Checking is off unless the flag is set, and failures are logged
 * rather than thrown.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public class CheckTypesLogger
    {
        /// <summary>
        /// Maps table name to a map of column name to database type string; the outer map is
        /// concurrent, but the inner maps are plain Dictionary instances.
        /// </summary>
        private static ConcurrentDictionary<string, Dictionary<string, string>> TableDBStructure = new ConcurrentDictionary<string, Dictionary<string, string>>();

        private static Log log = new Log("CheckTypesLogger");

        /// <summary>
        /// A fresh command sequence used only to render condition text for log messages.
        /// </summary>
        private static ORMCommandSequence sequence = new ORMCommandSequence();

        private static bool isLogCheckFieldTypesOn = false;

        /// <summary>
        /// Seeds the cache from a mapped table definition; the first structure registered for a
        /// table name stays, and later calls for that name return at once.
        /// </summary>
        public static void AddToCheckTypeDictionary(TableStructure t)
        {
            if (TableDBStructure.ContainsKey(t.TableName))
                return;
            // Groups the fields by name to find names that are used more than once.
            var res = t.Fields
                .GroupBy(f => f.Name)
                .Where(g => g.Count() > 1);
            if(res.Count() > 1)
            {
                throw new System.Exception(
                 "Could not create table info, duplicate field names: " + 
                 string.Join(", ",res.Select(r => r.Key).ToArray()));
            }
            try
            {
                var tableFields = t.Fields.ToDictionary(f => f.Name, f => f.FieldDBType);
                TableDBStructure[t.TableName] = tableFields;
            }
            catch (System.Exception e)
            {
                // ToDictionary throws on a repeated key; that exception is wrapped here with the
                // table name.
                throw new System.Exception("Could not create table info, probably duplicate field names: " + t.TableName, e);
            }

        }

        private static bool IsLogCheckFieldTypesOn
        {
            get
            {
                return isLogCheckFieldTypesOn;
            }
        }

        public static void LogCheckFieldsTypes(
            IORMDatabaseInterface driver, 
            string connectionString, 
            ReturnSetSQLStatement statement)
        {
            // Returns before any SQL is built while the flag is false, so the check costs nothing
            // when it is disabled.
            if (!IsLogCheckFieldTypesOn)
                return;
            try
            {
                var sql = statement.GetSql(driver);
                log.Debug("CheckTypesLogger: check types for sql- statement = " + sql);

                var tables = new Dictionary<string, string>();
                var whereConditions = new List<AbstractWhereSet>();

                // For a simple select, the table name serves as both key and value in tables, so
                // an alias prefix equal to the table name resolves to it.
                if (statement is SimpleSelectStatement)
                {
                    var statementSimple = statement as SimpleSelectStatement;
                    tables.Add(statementSimple.TableName, statementSimple.TableName);
                    whereConditions.AddRange(statementSimple.WhereSets);
                }
                else if (statement is CompositeSelectStatement)
                {
                    var statementComplex = statement as CompositeSelectStatement;

                    //Add primary query table
                    if (!statementComplex.PrimaryTable.IsSubQuery)
                    {
                        // Subqueries have no physical table to look up, so they and their
                        // conditions are skipped; the map is keyed by alias.
                        tables.Add(statementComplex.PrimaryTable.AliasName, statementComplex.PrimaryTable.TableName);
                        whereConditions.Add(statementComplex.WhereConditions);
                    }

                    //Add join tables
                    foreach (var join in statementComplex.JoinList)
                    {
                        if (!join.ToJoinTableSource.IsSubQuery)
                        {
                            // Join conditions are checked like WHERE conditions; a repeated alias
                            // makes Dictionary.Add throw, and the catch below logs it.
                            tables.Add(join.ToJoinTableSource.AliasName, join.ToJoinTableSource.TableName);
                            whereConditions.Add(join.JoinFieldExpression);
                        }
                    }
                }

                // Nothing is checked when every table is a subquery or no condition set was
                // collected.
                if (tables.Count > 0 &&  whereConditions.Count > 0)
                    CheckFieldTypesInWhereClause(driver, connectionString, tables, whereConditions, sql);
            }
            catch (System.Exception e)
            {
                // Errors here, including those from driver lookups, are logged and not rethrown,
                // so the caller's query goes on.
                log.Error(e);
            }
        }

        /// <summary>
        /// Returns the cached database type of tableName.fieldName, or an empty string when the
        /// driver does not report that column. A table not seen before triggers a full column load.
        /// A known table that lacks the field triggers a reload, and only that field is added from
        /// it, so a column absent from the database is fetched again on every call.
        /// </summary>
        static string GetDBTypeOfField(
            IORMDatabaseInterface driver,
            string connectionString,
            string tableName,
            string fieldName)
        {
            if (!TableDBStructure.ContainsKey(tableName))
            {
                var columnInfo = driver.GetColumnInfos(connectionString, tableName, string.Empty);

                TableDBStructure[tableName] = columnInfo.Select(f => new KeyValuePair<string, string>(f.Name, f.DBType))
                    .ToDictionary(x => x.Key, x => x.Value);
            }
            else if (!TableDBStructure[tableName].ContainsKey(fieldName))
            {
                var columnInfo = driver.GetColumnInfos(connectionString, tableName, string.Empty);

                var dic = columnInfo.Select(f => new KeyValuePair<string, string>(f.Name, f.DBType))
                    .ToDictionary(x => x.Key, x => x.Value);

                if (dic.ContainsKey(fieldName))                
                    TableDBStructure[tableName].Add(fieldName, dic[fieldName]);
            }

            // An empty string means the type is unknown; LogCheckTypes skips the comparison in
            // that case.
            return TableDBStructure[tableName].ContainsKey(fieldName) ? TableDBStructure[tableName][fieldName] : string.Empty;
        }

        private static void CheckFieldTypesInWhereClause(
            IORMDatabaseInterface driver,
            string connectionString,
            Dictionary<string, string> tables,
            List<AbstractWhereSet> whereConditions,
            string sql)
        {
            foreach (var whereConditionSet in whereConditions)
            {
                // Only FieldWhereCondition entries are kept from each set; other condition kinds
                // are not checked.
                var allConditions =
                    whereConditionSet.WhereConditions.Where(w =>
                        w is FieldWhereCondition).ToArray();

                foreach (WhereCondition cond in allConditions)
                {
                    // Each kept condition is cast and passed to the CheckTypeFields overload that
                    // matches its runtime type.
                    if (cond is FieldWhereCondition)
                        CheckTypeFields(driver, connectionString, tables, cond as FieldWhereCondition, sql);
                    if (cond is FieldToFieldWhereCondition)
                        CheckTypeFields(driver, connectionString, tables, cond as FieldToFieldWhereCondition, sql);
                }
            }
        }

        /// <summary>
        /// Checks the column on the left of a field-to-value condition against the type that the
        /// condition sends.
        /// </summary>
        private static void CheckTypeFields(
            IORMDatabaseInterface driver,
            string connectionString,
            Dictionary<string, string> tables,
            FieldWhereCondition whereCondition,
            string sql)
        {
            // skip check of type fields if value of the fieldCondition is null
            if (whereCondition.Value == null)
                return;

            var fieldName = "";
            var tableName = "";
            DefineTableAliasAndFieldName(driver, whereCondition.FieldName, tables, out fieldName, out tableName);

            // Without a table the column type can't be looked up, so the condition is reported
            // with a warning and skipped.
            if (string.IsNullOrEmpty(tableName))
            {
                log.Warn("CheckTypesLogger: we can't define table alias for where clause = " + whereCondition.GetWhereString(driver, sequence));
                return;
            }

            var typeToCheck = "";
            //This is special case for conditions like:
            // (S.SUBSCRIPTIONUSER1ID) = [T0.PAYMENTDETAILS.SUBSCRIPTIONID])                                 
            if (whereCondition.ConditionMatchType == QueryMatchType.EqualsToOtherField)
            {
                // For EqualsToOtherField, Value holds another qualified field name rather than a
                // value, so the expected type comes from that field's column in the database.
                var fieldNameSecondPart = "";
                var tableNameSecondPart = "";
                DefineTableAliasAndFieldName(driver, whereCondition.Value as string, tables, out fieldNameSecondPart, out tableNameSecondPart);
                if (string.IsNullOrEmpty(tableNameSecondPart))
                {
                    log.Warn("CheckTypesLogger: we can't define table alias for where clause = " + whereCondition.GetWhereString(driver, sequence));
                    return;
                }
                typeToCheck = GetDBTypeOfField(driver, connectionString, tableNameSecondPart, fieldNameSecondPart);
            }
            else
            {
                // Otherwise the type is the SQL data type that the condition's field converter
                // produces for the parameter.
                typeToCheck = whereCondition.FieldConverter.GetSqlDataType();
            }

            LogCheckTypes(driver, connectionString, tableName, fieldName, typeToCheck, sql, whereCondition.GetWhereString(driver, sequence));
        }

        /// <summary>
        /// For a field-to-field comparison, the second field's real column type is the one checked
        /// against the first field's column.
        /// </summary>
        private static void CheckTypeFields(
            IORMDatabaseInterface driver,
            string connectionString,
            Dictionary<string, string> tables,
            FieldToFieldWhereCondition whereCondition,
            string sql)
        {
            var fieldFirstName = "";
            var tableFirstName = "";
            var fieldSecondName = "";
            var tableSecondName = "";

            DefineTableAliasAndFieldName(driver, whereCondition.FirstFieldName, tables, out fieldFirstName, out tableFirstName);
            DefineTableAliasAndFieldName(driver, whereCondition.SecondFieldName, tables, out fieldSecondName, out tableSecondName);

            LogCheckTypes(driver, connectionString, tableFirstName, fieldFirstName, GetDBTypeOfField(driver, connectionString, tableSecondName, fieldSecondName), sql,
                whereCondition.GetWhereString(driver, sequence));
        }

        /// <summary>
        /// Looks up the column's real type and logs an error when the driver says it and
        /// dbTypeToCheck are not synonyms; the message gives the real type as expected and
        /// dbTypeToCheck as used.
        /// </summary>
        private static void LogCheckTypes(
            IORMDatabaseInterface driver,
            string connectionString, 
            string tableName, 
            string fieldName, 
            string dbTypeToCheck, 
            string sql,
            string whereClause)
        {
            var realType = GetDBTypeOfField(driver, connectionString, tableName, fieldName);

            // With no known real type there is nothing to compare, so nothing is logged.
            if (!string.IsNullOrEmpty(realType))
            {
                var res = driver.DBTypesAreSynonim(realType, dbTypeToCheck);

                if (!res)
                {
                    var message = string.Format(
                        "CheckTypesLogger: Check types for sql statement: {0}. " + System.Environment.NewLine +
                        "Where:[{1}]" + System.Environment.NewLine +
                        "Types are not compatible for field = {2} for table {3}  expected type = {4} used type =  {5}",
                        sql,
                        whereClause,
                        fieldName,
                        tableName,
                        realType,
                        dbTypeToCheck);

                    log.Error(message);
                }
            }
        }

        /// <summary>
        /// Splits a possibly qualified name such as S.NAME into field NAME and alias S, strips the
        /// driver's quote characters, and maps the alias to a table name through tables.
        /// </summary>
        private static void DefineTableAliasAndFieldName(
            IORMDatabaseInterface driver,
            string prefixedFieldName, 
            Dictionary<string, string> tables, 
            out string fieldName, 
            out string tableName)
        {
            fieldName = prefixedFieldName;
            var tableAliasName = "";
            if (prefixedFieldName.Contains('.'))
            {
                var fieldFirstName = prefixedFieldName.Split('.');
                if (fieldFirstName.Length > 0)
                    fieldName = fieldFirstName[fieldFirstName.Length - 1];
                // When a dot is present, Split yields at least two parts, so the second-to-last
                // part is the alias: A.B.C gives alias B and field C.
                tableAliasName = fieldFirstName[fieldFirstName.Length - 2];
            }
            // Quote characters are removed only when the driver defines a prefix; with [ and ],
            // [S].[NAME] becomes alias S and field NAME.
            if (driver.QuotePrefix != string.Empty)
            {
                if (fieldName.Contains(driver.QuotePrefix))
                    fieldName = fieldName.Replace(driver.QuotePrefix, "");
                if (fieldName.Contains(driver.QuoteSuffix))
                    fieldName = fieldName.Replace(driver.QuoteSuffix, "");
            }

            if (driver.QuotePrefix != string.Empty)
            {
                if (tableAliasName.Contains(driver.QuotePrefix))
                    tableAliasName = tableAliasName.Replace(driver.QuotePrefix, "");
                if (tableAliasName.Contains(driver.QuoteSuffix))
                    tableAliasName = tableAliasName.Replace(driver.QuoteSuffix, "");
            }

            // An unqualified field is assigned to the only table when exactly one is in play;
            // otherwise an unknown or missing alias gives an empty tableName, which callers treat
            // as unresolved.
            if (string.IsNullOrEmpty(tableAliasName) && tables.Count == 1)
                tableName = tables.Values.First();
            else
                tableName = tables.Keys.Contains(tableAliasName) ? tableName = tables[tableAliasName] : "";
           
            // The mapped table name can itself carry quotes, so it is cleaned the same way.
            if (driver.QuotePrefix != string.Empty)
            {
                if (tableName.Contains(driver.QuotePrefix))
                    tableName = tableName.Replace(driver.QuotePrefix, "");
                if (tableName.Contains(driver.QuoteSuffix))
                    tableName = tableName.Replace(driver.QuoteSuffix, "");
            }
        }
    }
}

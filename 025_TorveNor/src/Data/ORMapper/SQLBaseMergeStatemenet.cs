/*
 * Builds and runs a SQL Server MERGE statement from separate parts. The source is either a table
 * name or an inline VALUES rowset, the ON part is a condition, and there are optional WHEN
 * MATCHED, NOT MATCHED BY TARGET and NOT MATCHED BY SOURCE actions, each with an optional extra
 * condition. GetSql asks each part for its text fragment. Execute then asks the same parts to add
 * their parameter values to the command, passing the same sequence object that GetSql used for
 * parameter naming. Both paths throw for any driver that is neither the MSSQL nor the Azure
 * driver. GetParametersAsPairs gives no pairs, so the values exist only on the command built by
 * Execute.
 */
using TorveNor;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.CSharp;

namespace TorveNor.Data.ORMapper
{
    //Only SQL Server YET
    public class SQLBaseMergeStatemenet : BaseNoReturnSql, IMergeStatement
    {
        /// <summary>
        /// None leaves out the OPTION clause. Any other member is rendered by its enum name, so
        /// Hash becomes "OPTION (Hash JOIN)".
        /// </summary>
        public enum OptionJoin { None, Loop, Merge, Hash }
        public OptionJoin MergeOption { get; set; }

        public string TargetTable { get; set; }

        public SourceTableDefinition SourceTable { get; set; }

        public AbstractWhereSet MergeSearchCondition { get; set; }

        public AbstractWhereSet MatchedSearchCondition { get; set; }
        public AbstractWhereSet NotMatchedByTargetSearchCondition { get; set; }
        public AbstractWhereSet NotMatchedBySourceSearchCondition { get; set; }


        public MergeMatched MergeMatchedClause { get; set; }
        public MergeNotMatched MergeNotMatchedByTarger { get; set; }
        /// <summary>
        /// Typed as MergeMatched, so the not-matched-by-source action can be either UPDATE SET or
        /// DELETE, but not INSERT.
        /// </summary>
        public MergeMatched MergeNotMatchedBySource { get; set; }


        /// <summary>
        /// Action for rows that exist on both sides, or in the target only. It renders " DELETE "
        /// when Type is Delete, and otherwise "UPDATE SET " followed by each value's assignment
        /// string joined with commas.
        /// </summary>
        public class MergeMatched
        {
            public MergeMatchedType Type { get; set; }
            public FieldSetValue[] Values { get; set; }
            public string GetSql(IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                // Returns before Values is read, so GetSql needs no Values for a delete.
                if (Type == MergeMatchedType.Delete)
                    return " DELETE ";
                List<string> targets = new List<string>();

                foreach (var item in Values)
                {
                    targets.Add(item.GetAssignmentString(driver, sequence));
                }

                string temp = String.Join(", ", targets.ToArray());


                return string.Format("UPDATE SET {0} ", temp);
            }

            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver,
                ORMCommandSequence sequence)
            {
                if (Values.IsEmpty())
                    return;
                foreach (var item in Values)
                {
                    item.ApplyValuesToCommand(command, driver, sequence);
                }
            }
        }

        /// <summary>
        /// Insert action for source rows with no target match. Column names and parameter names
        /// come from the same FieldSetValue array in the same order, so the Nth column receives the
        /// Nth parameter.
        /// </summary>
        public class MergeNotMatched
        {
            public FieldSetValue[] Values { get; set; }
            public string GetSql(IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                List<string> fieldNames = new List<string>();
                List<string> parameterValues = new List<string>();

                foreach (var item in Values)
                {
                    fieldNames.Add(item.GetFieldName(driver));
                    parameterValues.Add(item.GetFieldParameterName(driver, sequence));
                }
                string fieldNamesArray = String.Join(", ", fieldNames.ToArray());
                string parameterValuesArray = String.Join(", ", parameterValues.ToArray());


                return string.Format("INSERT ( {0} ) VALUES ( {1}) ", fieldNamesArray, parameterValuesArray);
            }

            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver,
              ORMCommandSequence sequence)
            {                
                foreach (var item in Values)
                {
                    item.ApplyValuesToCommand(command, driver, sequence);
                }
            }
        }

        /// <summary>
        /// When Values is empty the source is just TableName. Otherwise it is an inline rowset such
        /// as "( VALUES  (p1, p2), (p3, p4) ) as Src ([A], [B])". Here TableName acts as the alias,
        /// and the field names are always quoted.
        /// </summary>
        public class SourceTableDefinition
        {
            public string TableName { get; set; }
            public FieldSetValue[][] Values { get; set; }
            public string[] FieldNames { get; set; }
            public string GetSQL(IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                if (Values.IsEmpty())
                    return TableName;


                List<string> fields = new List<string>();
                List<string> values = new List<string>();

                foreach (string item in FieldNames)
                    fields.Add(driver.GetSafeFieldName(item, true));

                foreach (var sourceValues in Values)
                {
                    List<string> v = new List<string>();
                    
                    
                    // Values in a row are matched to FieldNames by FieldName, so a row may list
                    // them in any order, but each row must hold a value for every name in
                    // FieldNames.
                    foreach (var field in FieldNames)
                    {
                        var val =sourceValues.FirstOrDefault(c => c.FieldName == field);
                        v.Add(val.GetFieldParameterName(driver, sequence));
                    }                    
                    values.Add(string.Format("({0})", string.Join(", ", v.ToArray())));

                }
            
                string fieldList = String.Join(", ", fields.ToArray());
                string valueRows = String.Join(", ", values.ToArray());

                return string.Format("( VALUES  {0} ) as {1} ({2})  ",valueRows ,TableName, fieldList);
            }

            /// <summary>
            /// Adds every value of every row to the command; an empty Values, as for a plain table
            /// source, adds nothing.
            /// </summary>
            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver,
                ORMCommandSequence sequence)
            {
                if (Values.IsEmpty()) return;               
                foreach (var value in Values)
                {
                    foreach (var item in value)
                        item.ApplyValuesToCommand(command, driver, sequence);
                }
            }
        }
        



        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            CheckDatabaseDriverType(driver);
            return Execute(conn, null, driver);
        }

        /// <summary>
        /// The text is built first, and then the parts add their parameters. The source comes
        /// first, then the ON condition, then the three clause conditions, then the three clause
        /// actions. Parts left null are skipped, except SourceTable, which is read without a check.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            CheckDatabaseDriverType(driver);
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                if (tr != null)
                    command.Transaction = tr;
                SourceTable.ApplyValuesToCommand(command, driver, sequence);

                if (MergeSearchCondition!= null ) MergeSearchCondition.ApplyValuesToCommand(command, driver, sequence);
                if (MatchedSearchCondition != null) MatchedSearchCondition.ApplyValuesToCommand(command, driver, sequence);
                if ( NotMatchedByTargetSearchCondition != null   )  NotMatchedByTargetSearchCondition.ApplyValuesToCommand(command, driver, sequence);
                if ( NotMatchedBySourceSearchCondition != null ) NotMatchedBySourceSearchCondition.ApplyValuesToCommand(command, driver, sequence);
                if (MergeMatchedClause != null ) MergeMatchedClause.ApplyValuesToCommand(command, driver, sequence);
                if ( MergeNotMatchedByTarger != null ) MergeNotMatchedByTarger.ApplyValuesToCommand(command, driver, sequence);
                if ( MergeNotMatchedBySource != null ) MergeNotMatchedBySource.ApplyValuesToCommand(command, driver, sequence);

                // A set CommandTimeout overrides the default assigned when the command was
                // created.
                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                return command.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            CheckDatabaseDriverType(driver);

            // The ON condition is read without a null check, so MergeSearchCondition must be set
            // before GetSql or Execute is called.
            string searchPart = MergeSearchCondition.GetWhereString(driver, sequence);


            // Each WHEN clause is empty when its action is null; when its condition is set it is
            // joined with AND. A Delete action with no MatchedSearchCondition gives " WHEN MATCHED
            // THEN  DELETE ".
            var mached = MergeMatchedClause == null ? ""   : MatchedSearchCondition == null ?
                  string.Format(" WHEN MATCHED THEN {0}", MergeMatchedClause.GetSql(driver, sequence)) :
                  string.Format(" WHEN MATCHED and {0} THEN {1} ", MatchedSearchCondition.GetWhereString(driver, sequence),
                        MergeMatchedClause.GetSql(driver, sequence));

            var notMatchedByTarget = MergeNotMatchedByTarger == null ? "" : NotMatchedByTargetSearchCondition == null ?
                string.Format(" WHEN NOT MATCHED BY TARGET  THEN {0}", MergeNotMatchedByTarger.GetSql(driver, sequence)) :
                string.Format(" WHEN NOT MATCHED BY TARGET  AND {0} THEN {1} ", NotMatchedByTargetSearchCondition.GetWhereString(driver, sequence),
                        MergeNotMatchedByTarger.GetSql(driver, sequence));


            var notMatchedBySource = MergeNotMatchedBySource == null ? "" : NotMatchedBySourceSearchCondition == null ?
                string.Format(" WHEN NOT MATCHED BY SOURCE  THEN {0}", MergeNotMatchedBySource.GetSql(driver, sequence)) :
                string.Format(" WHEN NOT MATCHED BY SOURCE  AND {0} THEN {1} ", NotMatchedBySourceSearchCondition.GetWhereString(driver, sequence),
                        MergeNotMatchedBySource.GetSql(driver, sequence));

            var option = MergeOption == OptionJoin.None ? "" : string.Format("OPTION ({0} JOIN)",
                Enum.GetName(typeof(OptionJoin), MergeOption));
            // TargetTable is inserted as given, without the driver's safe naming, and is locked
            // with UPDLOCK. The statement ends with the semicolon that T-SQL requires after MERGE.
            string query = string.Format(" MERGE   INTO  {0} WITH (UPDLOCK)  USING {1}   ON {2}   {3}  {4}  {5} {6} ;",
                TargetTable, SourceTable.GetSQL(driver, sequence),
                searchPart,
                mached,
                notMatchedByTarget,
                notMatchedBySource,
                option);
            return query;
        }

        /// <summary>
        /// Parameters for this statement are attached only inside Execute, so no pairs are reported
        /// here.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            return new DataPair[0];
        }

        /// <summary>
        /// Accepts instances of either driver type, including subclasses, and throws a plain
        /// Exception for any other driver.
        /// </summary>
        private void CheckDatabaseDriverType(IORMDatabaseInterface driver)
        {
            if (!(driver is MSSQLDatabaseInterface) && !(driver is AzureDatabaseInterface))
                throw new Exception("The wrong type of database driver");
        }





    }
}

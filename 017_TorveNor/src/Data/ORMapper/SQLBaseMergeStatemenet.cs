/*
 * Builds a MERGE statement for SQL Server, Azure SQL or PostgreSQL. It matches a target table
 * against a source, which is either a named table or an inline VALUES list of parameter rows, and
 * then updates, deletes or inserts according to the WHEN branches that are set. Each branch is
 * emitted only when its action object is present, and its optional extra condition is joined with
 * AND. Execute calls GetSql to name the placeholders and then binds values, walking the pieces in
 * the same order so names and values line up. The nested MergeMatched, MergeNotMatched and
 * SourceTableDefinition classes each produce their own SQL fragment and bind their own parameters.
 * PostgreSQL output drops the lock hint, the join option and the BY TARGET wording.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TorveNor.Data.ORMapper
{
    public class SQLBaseMergeStatemenet : BaseNoReturnSql, IMergeStatement
    {

        /// <summary>
        /// The overloads without a driver fall back to the globally configured
        /// DynamicORM.DatabaseDriver.
        /// </summary>
        public override long Execute(IDbConnection conn)
        {
            return Execute(conn, DynamicORM.DatabaseDriver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr)
        {
            return Execute(conn, tr, DynamicORM.DatabaseDriver);
        }

        /// <summary>
        /// Join hint written as an OPTION clause on non-Postgres drivers; None leaves it out.
        /// </summary>
        public SQLBaseMergeStatemenet.OptionJoin MergeOption { get; set; }

        public string TargetTable { get; set; }
        /// <summary>
        /// Must be set before GetSql or Execute, which use it without a null check.
        /// </summary>
        public SQLBaseMergeStatemenet.SourceTableDefinition SourceTable { get; set; }

        public AbstractWhereSet MergeSearchCondition { get; set; }
        public AbstractWhereSet MatchedSearchCondition { get; set; }
        public AbstractWhereSet NotMatchedByTargetSearchCondition { get; set; }
        public AbstractWhereSet NotMatchedBySourceSearchCondition { get; set; }
        /// <summary>
        /// Action for matched rows: UPDATE SET or DELETE.
        /// </summary>
        public SQLBaseMergeStatemenet.MergeMatched MergeMatchedClause { get; set; }
        /// <summary>
        /// Insert action for source rows that have no match in the target.
        /// </summary>
        public SQLBaseMergeStatemenet.MergeNotMatched MergeNotMatchedByTarger { get; set; }
        /// <summary>
        /// Action for target rows that have no match in the source; it reuses MergeMatched, so it
        /// can update or delete.
        /// </summary>
        public SQLBaseMergeStatemenet.MergeMatched MergeNotMatchedBySource  { get; set; }

        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            this.CheckDatabaseDriverType(driver);
            return this.Execute(conn, (IDbTransaction)null, driver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            this.CheckDatabaseDriverType(driver);
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                if (tr != null)
                    command.Transaction = tr;

                // Parameters are bound in the same order GetSql names them: ON condition, then
                // each WHEN condition followed by its action, and the source rows last. Keep the
                // two methods in step when adding a clause.
                if (MergeSearchCondition != null)
                    MergeSearchCondition.ApplyValuesToCommand(command, driver, sequence);

                if (MatchedSearchCondition != null)
                    MatchedSearchCondition.ApplyValuesToCommand(command, driver, sequence);

                if (MergeMatchedClause != null)
                    MergeMatchedClause.ApplyValuesToCommand(command, driver, sequence);

                if (NotMatchedByTargetSearchCondition != null)
                    NotMatchedByTargetSearchCondition.ApplyValuesToCommand(command, driver, sequence);

                if (MergeNotMatchedByTarger != null)
                    MergeNotMatchedByTarger.ApplyValuesToCommand(command, driver, sequence);

                if (NotMatchedBySourceSearchCondition != null)
                    NotMatchedBySourceSearchCondition.ApplyValuesToCommand(command, driver, sequence);

                if (MergeNotMatchedBySource != null)
                    MergeNotMatchedBySource.ApplyValuesToCommand(command, driver, sequence);

                this.SourceTable.ApplyValuesToCommand(command, driver, sequence);

                if (CommandTimeout != null)
                    command.CommandTimeout = (int)CommandTimeout;

                // Returns the ExecuteNonQuery row count widened to long.
                return (long)command.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            CheckDatabaseDriverType(driver);
            // The ON condition is required, because MergeSearchCondition is dereferenced without a
            // null check.
            string mergeSql = MergeSearchCondition.GetWhereString(driver, sequence);
            // A MatchedSearchCondition is joined with 'and' between WHEN MATCHED and THEN. A
            // condition set without a MergeMatchedClause emits nothing.
            string mergeMatchedSql = MergeMatchedClause == null ? "" : MatchedSearchCondition == null ?
                string.Format(" WHEN MATCHED THEN {0}", MergeMatchedClause.GetSql(driver, sequence)) : string.Format(" WHEN MATCHED and {0} THEN {1} ", MatchedSearchCondition.GetWhereString(driver, sequence), MergeMatchedClause.GetSql(driver, sequence));
            // Postgres has no table hints or join options, and its NOT MATCHED means not matched by
            // the target.
            bool postgres = driver is PostgreSqlDatabase;
            string notMatchedByTarget = postgres ? " WHEN NOT MATCHED " : " WHEN NOT MATCHED BY TARGET ";
            // Follows the same pattern as the matched branch, using the driver-specific NOT
            // MATCHED wording chosen above.
            string mergeNotMatchedByTargetSql = MergeNotMatchedByTarger == null ? "" : NotMatchedByTargetSearchCondition == null ? 
                string.Format(notMatchedByTarget + " THEN {0}", MergeNotMatchedByTarger.GetSql(driver, sequence)) : string.Format(notMatchedByTarget + " AND {0} THEN {1} ", NotMatchedByTargetSearchCondition.GetWhereString(driver, sequence), MergeNotMatchedByTarger.GetSql(driver, sequence));
            // NOT MATCHED BY SOURCE is written the same way for every accepted driver.
            string mergeNotMatchedBySourceSql = MergeNotMatchedBySource == null ? "" : NotMatchedBySourceSearchCondition == null ?
                string.Format(" WHEN NOT MATCHED BY SOURCE  THEN {0}", MergeNotMatchedBySource.GetSql(driver, sequence)) : string.Format(" WHEN NOT MATCHED BY SOURCE  AND {0} THEN {1} ", NotMatchedBySourceSearchCondition.GetWhereString(driver, sequence), MergeNotMatchedBySource.GetSql(driver, sequence));
            // Enum.GetName returns the member name as declared, so Hash becomes 'OPTION (Hash
            // JOIN)'.
            string mergeOption = MergeOption == SQLBaseMergeStatemenet.OptionJoin.None || postgres ? "": string.Format("OPTION ({0} JOIN)", Enum.GetName(typeof(SQLBaseMergeStatemenet.OptionJoin), MergeOption));

            // UPDLOCK is placed on the target table (but on Postgres), and the statement ends with ";".
            return string.Format(" MERGE" + "  " +" INTO " +" {0}" + (postgres ? " " : " WITH (UPDLOCK) ") +" USING {1}  "+" ON {2}  "+" {3} "+
               " {4} " +" {5} {6} ;", TargetTable,SourceTable.GetSQL(driver, sequence),mergeSql,mergeMatchedSql,mergeNotMatchedByTargetSql,mergeNotMatchedBySourceSql,mergeOption); 
        }

        /// <summary>
        /// Returns an empty array, so no parameter pairs are reported for a merge.
        /// </summary>
        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            return new DataPair[0];
        }

        private void CheckDatabaseDriverType(IORMDatabaseInterface driver)
        {
            // Accepts the MSSQL and Azure drivers or PostgreSQL. Any other driver throws
            // LoggedException before any SQL is built or run.
            if(!(driver is MSSQLDatabaseInterface || driver is AzureDatabaseInterface) && !(driver is PostgreSqlDatabase))
            {
                throw new LoggedException("Orbis CMDB requires MSSQL, Azure SQL, or Postgres.");
            }
        }

        /// <summary>
        /// Action of one WHEN branch: DELETE when Type is Delete, otherwise an UPDATE SET of the
        /// assignments in Values.
        /// </summary>
        public class MergeMatched
        {
            public MergeMatchedType Type { get; set; }

            public FieldSetValue[]  Values { get; set; }

            public string GetSql(IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                if (Type == MergeMatchedType.Delete)
                    return " DELETE ";

                List<string> updateParamsList = new List<string>(); 
                // Each FieldSetValue contributes its own 'column = placeholder' text through
                // GetAssignmentString, in array order.
                foreach (FieldSetValue updateParameter in Values)
                {
                    updateParamsList.Add(updateParameter.GetAssignmentString(driver, sequence));
                }
                string updateParams = string.Join(", ", updateParamsList.ToArray());

                return string.Format("UPDATE SET {0} ", updateParams);
            }

            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                // No values means nothing to bind.
                if (Values.IsEmpty())
                    return;

                foreach (FieldSetValue updateParameter in Values)
                {
                    updateParameter.ApplyValuesToCommand(command, driver, sequence);
                }

            }
        
        }

        /// <summary>
        /// INSERT action: lists each field's column and its placeholder at matching positions.
        /// </summary>
        public class MergeNotMatched
        {

            public FieldSetValue[] Values { get; set; }

            public string GetSql(IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                List<string> updateParamsList = new List<string>();
                List<string> insertParamsList = new List<string>();
                foreach (FieldSetValue updateParameter in Values)
                {
                    updateParamsList.Add(updateParameter.GetFieldName(driver));
                    insertParamsList.Add(updateParameter.GetFieldParameterName(driver, sequence));
                }
                string updateParams = string.Join(", ", updateParamsList.ToArray());
                string insertParams = string.Join(", ", insertParamsList.ToArray());

                // Example: fields A and B give 'INSERT ( A, B ) VALUES ( <pA>, <pB> ) ' with
                // driver-formatted names.
                return string.Format("INSERT ( {0} ) VALUES ( {1} ) ", updateParams, insertParams);
            }

            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                foreach (FieldSetValue updateParameter in Values)
                {
                    updateParameter.ApplyValuesToCommand(command, driver, sequence);
                }
            }
        
        }

        /// <summary>
        /// Source of the merge: with no rows in Values it is just TableName; otherwise it is an
        /// inline VALUES table aliased as TableName, with FieldNames as its columns.
        /// </summary>
        public class SourceTableDefinition
        {
             public string TableName { get; set; }

             public FieldSetValue[][] Values { get; set; }

             public string[] FieldNames { get; set; }

             public string GetSQL(IORMDatabaseInterface driver, ORMCommandSequence sequence)
             {
                 // An empty Values yields the bare TableName, so the merge reads from that named
                 // source.
                 if (Values.IsEmpty())
                     return TableName;


                 List<string> fields = new List<string>();
                 foreach (string paramName in FieldNames)
                 {
                     // Column names are formatted by the driver, with the flag true, for the alias
                     // column list.
                     fields.Add(driver.GetSafeFieldName(paramName,true));
                 }


                 List<string> valuesList = new List<string>();

                 foreach (FieldSetValue[] currClauses in Values)
                 {
                     List<string> currValuesList = new List<string>();
                     // Each row is laid out in FieldNames order, not its own array order. Rows may
                     // hold their fields in any order but must contain every name in FieldNames; a
                     // missing name leaves fVal null and the next call throws.
                     foreach (string field in FieldNames)
                     {
                         // Matching is by exact FieldName; if a row holds the same name twice, the
                         // first one wins.
                         FieldSetValue fVal = currClauses.FirstOrDefault(c => c.FieldName == field);
                         currValuesList.Add(fVal.GetFieldParameterName(driver, sequence)); 
                     }

                     valuesList.Add(String.Format("( {0} )",string.Join(", ", currValuesList.ToArray())));
                 }
                  
                 string fieldsString = string.Join(", ", fields.ToArray());
                 string valuesString = string.Join(", ", valuesList.ToArray());


                 // Example: FieldNames {Id, Name}, two rows and TableName Src give '( VALUES  (
                 // <p1>, <p2> ), ( <p3>, <p4> ) ) as Src ( Id, Name )', four parameters in all.
                 return string.Format("( VALUES  {0} ) as {1} ( {2} )  ",
                     valuesString , TableName ,  fieldsString);
             }

            public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
            {
                if (Values.IsEmpty())
                    return;

                // Binding walks each row in FieldNames order, as GetSql names placeholders; both
                // go through the same sequence.
                foreach (FieldSetValue[] currClauses in Values)
                {
                    foreach (string field in FieldNames)
                    {
                        // Uses the same lookup as GetSQL, so binding follows the identical
                        // row-then-field order.
                        FieldSetValue val = currClauses.FirstOrDefault(c => c.FieldName == field);
                        val.ApplyValuesToCommand(command, driver, sequence);
                    }
                }
            }
        }

        /// <summary>
        /// None writes no OPTION clause; each other member is written by its name before JOIN.
        /// </summary>
        public enum OptionJoin
        {
            None,
            Loop,
            Merge,
            Hash
        }

    }
}

/*
 * Turns statement values and parameters into lists of name/value DataPairs, mapping DBNull to null
 * for the values converted here. Set-field values come first, named by their assigned sequential
 * parameter names, followed by the pairs gathered from where conditions.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
    internal static class SqlStatementHelper
    {
        /// <summary>
        /// Each value is converted through its per-field override converter. For example, two set
        /// fields and one condition that reports one pair yield three pairs, with the two field
        /// pairs first.
        /// </summary>
        public static DataPair[] ConvertFieldsAndClausesToDataPairs(IORMDatabaseInterface driver, List<FieldSetValue> values, List<WhereCondition> whereConditions = null)
        {
            List<DataPair> pairs = new List<DataPair>();

            if (values != null)
            {
                foreach (FieldSetValue v in values)
                {
                    DataPair p = new DataPair();

                    p.Name = v.AssignedSequentialParamNameTransient;
                    p.OutputValue = ORMHelper.GetParameterValueHonoringConverter(v.Value, driver, v.OverrideConverter, false);
                    if (p.OutputValue == System.DBNull.Value)
                    {
                        p.OutputValue = null;
                    }
                    pairs.Add(p);
                }
            }

            // Nested conditions are flattened inside this call, and the result is appended only
            // when the top-level list has entries.
            DataPair[] convertedWhereConditions = GetDataPairsForWhereConditions(driver, whereConditions);
            if (whereConditions != null && whereConditions.Count > 0)
            {
                pairs.AddRange(convertedWhereConditions);
            }
            return pairs.ToArray();
        }

        //recursive
        private static DataPair[] GetDataPairsForWhereConditions(IORMDatabaseInterface driver, List<WhereCondition> whereConditions)
        {
            List<DataPair> pairs = new List<DataPair>();
            if (whereConditions != null)
            {
                // A condition that is both a set and has its own parameters adds its nested pairs
                // first, then its own. Pairs from conditions are added without the DBNull mapping
                // applied to field values.
                foreach (WhereCondition condition in whereConditions)
                {
                    if (condition is AbstractWhereSet)
                    {
                        pairs.AddRange(GetDataPairsForWhereConditions(driver, (condition as AbstractWhereSet).WhereConditions));
                    }
                    if (typeof(IConditionHasParameters).IsAssignableFrom(condition.GetType()))
                    {
                        pairs.AddRange((condition as IConditionHasParameters).GetParametersAsPairs(driver));
                    }
                }
            }
            return pairs.ToArray();
        }

        internal static DataPair ConvertCommandParamToDataPair(IORMDatabaseInterface driver, CommandParam cmdP)
        {
            DataPair pair = new DataPair();

            pair.Name = cmdP.Name;
            // A null override converter is passed here, unlike field values, which pass their own.
            pair.OutputValue = ORMHelper.GetParameterValueHonoringConverter(cmdP.Value, driver, null, false);
            if (pair.OutputValue == System.DBNull.Value)
            {
                pair.OutputValue = null;
            }

            return pair;
        }
    }
}

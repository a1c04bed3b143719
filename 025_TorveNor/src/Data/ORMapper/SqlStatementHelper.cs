/*
 * Converts statement values, where conditions and command parameters into DataPair name/value
 * records. Each value goes through ORMHelper.GetParameterValueHonoringConverter, and a DBNull
 * result is stored as null.
 */
namespace TorveNor.Data.ORMapper;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;

internal static class SqlStatementHelper
{
    public static DataPair[] ConvertFieldsAndClausesToDataPairs(IORMDatabaseInterface driver, List<FieldSetValue> values, List<WhereCondition> whereConditions)
    {
        List<DataPair> dataPairs = new List<DataPair>();

        if (values != null)
        {
            foreach (var value in values)
            {
                DataPair dPair = new DataPair();
                dPair.Name = value.AssignedSequentialParamNameTransient;
                dPair.OutputValue = ORMHelper.GetParameterValueHonoringConverter(value.Value, driver, value.OverrideConverter, false);
                if (dPair.OutputValue == DBNull.Value)
                {
                    dPair.OutputValue = null;
                }
                dataPairs.Add(dPair);
            }
        }

        // Where-condition pairs come after the field-value pairs, in the order the conditions
        // appear.
        DataPair[] whereDataPairs = GetDataPairsForWhereConditions(driver, whereConditions);
        if (whereConditions != null && whereConditions.Count > 0)
        {
            dataPairs.AddRange(whereDataPairs);
        }

        return dataPairs.ToArray();
    }

    private static DataPair[] GetDataPairsForWhereConditions(IORMDatabaseInterface driver, List<WhereCondition> whereConditions)
    {
        List<DataPair> dataPairs = new List<DataPair>();

        if (whereConditions != null)
        {
            foreach (var whereCondition in whereConditions)
            {
                // A where set adds the pairs of its nested conditions recursively. If it also
                // implements IConditionHasParameters, its own pairs are added after them, because
                // the two checks are independent.
                if (whereCondition is AbstractWhereSet)
                {
                    dataPairs.AddRange(GetDataPairsForWhereConditions(driver, (whereCondition as AbstractWhereSet).WhereConditions));
                }

                if (typeof(IConditionHasParameters).IsAssignableFrom(whereCondition.GetType()))
                {
                    dataPairs.AddRange((whereCondition as IConditionHasParameters).GetParametersAsPairs(driver));
                }
            }
        }

        return dataPairs.ToArray();
    }

    internal static DataPair ConvertCommandParamToDataPair(IORMDatabaseInterface driver, CommandParam cmdP)
    {
        DataPair dPair = new DataPair();
        dPair.Name = cmdP.Name;
        // Passes null as the converter argument, so the parameter's TypeConverter plays no part
        // here. The pair's name is the raw Name, not the driver's safe name.
        dPair.OutputValue = ORMHelper.GetParameterValueHonoringConverter(cmdP.Value, driver, null, false);
        if (dPair.OutputValue == DBNull.Value)
        {
            dPair.OutputValue = null;
        }
        return dPair;
    }
}

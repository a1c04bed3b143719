/*
 * Oracle REF CURSOR converter. It ignores entity values: SetValue does nothing and GetValue
 * returns null. It reports "sys_refcursor" as its SQL type, refuses query use, offers no field
 * operations and passes parameter values through unchanged.
 */
using System;
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using Oracle.ManagedDataAccess.Client;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Field converter for Oracle ref cursor parameters. It can not be used in queries.
    /// </summary>
    public class OracleSysRefCursor : IORMFieldConverter
    {
        public void SetValue(IORMEntity owner, Type t, bool array, string fieldName, object value, DataMemberAccessor accessor)
        {
        }

        public object GetValue(IORMEntity owner, Type t, bool array, string fieldName, DataMemberAccessor accessor)
        {
            return null;
        }

        /// <summary>
        /// Only OracleParameter instances are accepted, so using this converter with another
        /// provider's command throws LoggedException.
        /// </summary>
        public void SetupParameterType(IDataParameter parameter)
        {
            OracleParameter oracleParameter = parameter as OracleParameter;
            if (oracleParameter == null)
            {
                throw new LoggedException("Unknown parameter type.");
            }
            oracleParameter.OracleDbType = OracleDbType.RefCursor;
        }

        public string GetSqlDataType()
        {
            return "sys_refcursor";
        }

        public bool CanBeUsedInQuery()
        {
            return false;
        }

        public IFieldConditionOperations GetFieldOperations()
        {
            return null;
        }

        public object ConvertParameterValue(object currentValue)
        {
            return currentValue;
        }
    }
}

/*
 * Shared Oracle converter factory, created lazily with double-checked locking on the type object.
 * It limits DateTime and Date values to the span from DateTime.MinValue to OracleDate's maximum,
 * and maps bool through OracleBooleanConverter.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using Oracle.ManagedDataAccess.Types;
using System;

namespace TorveNor.Data.ORMapper
{
    internal class OracleORMConverterFactory : BaseConverterFactory
    {
        private static OracleORMConverterFactory factory = null;
        private OracleORMConverterFactory() : base(OracleDatabaseInterface.GetInstance())
        {
            this.RegisterTypeConverter(typeof(DateTime), new BaseDateTimeConverter(OracleDatabaseInterface.GetInstance(), DateTime.MinValue, OracleDate.MaxValue.Value));
            this.RegisterTypeConverter(typeof(Date), new BaseDateConverter(OracleDatabaseInterface.GetInstance(), DateTime.MinValue.Date, OracleDate.MaxValue.Value.Date));
            // Removes any existing bool mapping before the Oracle converter is registered for that
            // type.
            ClearType(typeof(bool));
            this.RegisterTypeConverter(typeof(bool), new OracleBooleanConverter());
        }

        public static OracleORMConverterFactory GetInstance()
        {
            if (factory == null)
            {
                lock (typeof(OracleORMConverterFactory))
                {
                    if (factory == null)
                    {
                        factory = new OracleORMConverterFactory();
                    }
                }
            }
            return factory;
        }
    }
}

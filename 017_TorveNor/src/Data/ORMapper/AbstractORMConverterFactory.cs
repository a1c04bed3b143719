/*
 * Three database-specific converter factories, each a lazily created singleton built on
 * BaseConverterFactory around the matching database interface. Each constructor registers date
 * converters whose lower and upper bounds come from what that database's client types can
 * represent. MSSQL takes both bounds from SqlDateTime. MySQL registers only a DateTime converter,
 * over the full .NET DateTime range. Oracle pairs DateTime.MinValue with OracleDate's maximum and
 * also swaps in its own bool converter. GetInstance uses a check, lock, re-check sequence so that
 * concurrent first callers end up sharing one instance.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Data.SqlTypes;
using Oracle.ManagedDataAccess.Types;

namespace TorveNor.Data.ORMapper
{
	internal class MSSQLORMConverterFactory : BaseConverterFactory
	{
		private static MSSQLORMConverterFactory factory;

		private MSSQLORMConverterFactory()
			: base(MSSQLDatabaseInterface.GetInstance())
		{
			// SqlDateTime's range starts later than DateTime's, so the bounds passed here are
			// narrower than the .NET type's own.
			RegisterTypeConverter( typeof(DateTime), 
				new BaseDateTimeConverter(
					MSSQLDatabaseInterface.GetInstance(),
                    SqlDateTime.MinValue.Value,
                    SqlDateTime.MaxValue.Value));

            // The Date converter reuses the SqlDateTime bounds, cut to their date part by .Date.
            RegisterTypeConverter(typeof(Date),
                new BaseDateConverter(
                    MSSQLDatabaseInterface.GetInstance(),
                    SqlDateTime.MinValue.Value.Date,
                    SqlDateTime.MaxValue.Value.Date));
        }

		public static MSSQLORMConverterFactory GetInstance()
		{
			// The unlocked check skips the lock once the instance exists. The second check inside
			// the lock stops two threads that both saw null from each constructing a factory.
			if (factory == null)
			{
				lock (typeof(MSSQLORMConverterFactory))
				{
					if (factory == null)
					{
						factory = new MSSQLORMConverterFactory();
					}
				}
			}

			return factory;
		}
	}

    internal class MYSQLORMConverterFactory : BaseConverterFactory
    {
        private static MYSQLORMConverterFactory factory;

        private MYSQLORMConverterFactory()
            : base(MYSQLDatabaseInterface.GetInstance())
        {
            // Only a DateTime converter is registered here. It covers the full DateTime.MinValue
            // to DateTime.MaxValue range.
            RegisterTypeConverter(typeof(DateTime),
                new BaseDateTimeConverter(
                    MYSQLDatabaseInterface.GetInstance(),
                    DateTime.MinValue,
                    DateTime.MaxValue));
        }

        public static MYSQLORMConverterFactory GetInstance()
        {
            if (factory == null)
            {
                lock (typeof(MYSQLORMConverterFactory))
                {
                    if (factory == null)
                    {
                        factory = new MYSQLORMConverterFactory();
                    }
                }
            }

            return factory;
        }
    }

    internal class OracleORMConverterFactory : BaseConverterFactory
    {
        private static OracleORMConverterFactory factory;

        private OracleORMConverterFactory()
            : base(OracleDatabaseInterface.GetInstance())
        {
            RegisterTypeConverter(typeof(DateTime),
                new BaseDateTimeConverter(
                    OracleDatabaseInterface.GetInstance(),
                    DateTime.MinValue,
                    OracleDate.MaxValue.Value));

            RegisterTypeConverter(typeof(Date),
                new BaseDateConverter(
                    OracleDatabaseInterface.GetInstance(),
                    DateTime.MinValue.Date,
                    OracleDate.MaxValue.Value.Date));

            // The existing bool registration is cleared before OracleBooleanConverter is
            // registered for the same type.
            ClearType(typeof(bool));
            RegisterTypeConverter(typeof(bool), new OracleBooleanConverter());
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

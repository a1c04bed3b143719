/*
 * Lazily creates one shared converter factory bound to the SQL Server driver, using double-checked
 * locking on the type object so that concurrent first calls build it only once. Its constructor
 * registers DateTime and Date converters whose ranges are limited to SqlDateTime's minimum and
 * maximum, and the Date converter uses only the date part of those limits.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;

namespace TorveNor.Data.ORMapper
{
    internal class MSSQLORMConverterFactory : BaseConverterFactory
    {
        private static MSSQLORMConverterFactory factory = null;
        private MSSQLORMConverterFactory() : base(MSSQLDatabaseInterface.GetInstance())
        {
            //register converters
            this.RegisterTypeConverter(typeof(DateTime), new BaseDateTimeConverter(MSSQLDatabaseInterface.GetInstance(), SqlDateTime.MinValue.Value, SqlDateTime.MaxValue.Value));
            this.RegisterTypeConverter(typeof(Date), new BaseDateConverter(MSSQLDatabaseInterface.GetInstance(), SqlDateTime.MinValue.Value.Date, SqlDateTime.MaxValue.Value.Date));
        }


        public static MSSQLORMConverterFactory GetInstance()
        {
            if (factory == null)
            {
                lock (typeof(MSSQLORMConverterFactory))
                {
                    // The second check inside the lock stops a thread that was waiting on the lock
                    // from building another instance.
                    if (factory == null)
                    {
                        factory = new MSSQLORMConverterFactory();
                    }
                }
            }
            return factory;
        }
    }
}

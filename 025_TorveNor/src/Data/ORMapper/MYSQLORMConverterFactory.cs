/*
 * Shared converter factory for the MySQL driver, created lazily under double-checked locking on
 * the type object.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;

namespace TorveNor.Data.ORMapper
{
    internal class MYSQLORMConverterFactory : BaseConverterFactory
    {
        private static MYSQLORMConverterFactory factory = null;
        private MYSQLORMConverterFactory() : base(MYSQLDatabaseInterface.GetInstance())
        {
            // Because the range is DateTime.MinValue through DateTime.MaxValue, IsValueRanging
            // accepts every DateTime value.
            this.RegisterTypeConverter(typeof(DateTime), new BaseDateTimeConverter(MYSQLDatabaseInterface.GetInstance(), DateTime.MinValue, DateTime.MaxValue));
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
}

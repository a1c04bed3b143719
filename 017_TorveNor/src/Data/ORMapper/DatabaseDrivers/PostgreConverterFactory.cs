/*
 * Provides one shared PostgreSQL converter factory whose constructor registers converters for
 * DateTime and Date, both bounded by the full DateTime range; GetInstance creates it lazily on
 * first call.
 */
using System;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    internal class PostgreConverterFactory : BaseConverterFactory
    {
        private static PostgreConverterFactory factory;

        private PostgreConverterFactory() : base(PostgreSqlDatabase.GetInstance()) {

            RegisterTypeConverter(typeof(DateTime), new BaseDateTimeConverter(PostgreSqlDatabase.GetInstance(), DateTime.MinValue, DateTime.MaxValue));
            RegisterTypeConverter(typeof(Date), new BaseDateConverter(PostgreSqlDatabase.GetInstance(), DateTime.MinValue, DateTime.MaxValue));
        }

        public static PostgreConverterFactory GetInstance()
        {
            if (factory == null)
            {
                // The second null check inside the lock keeps a thread that waited here from
                // replacing an instance another thread just created.
                lock (typeof(PostgreConverterFactory))
                {
                    if (factory == null)
                    {
                        factory = new PostgreConverterFactory();
                    }
                }
            }
            return factory;
        }
    }
}

using System;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers.Converters
{
    /// <summary>
    /// Converters for one ODBC database; each ODBCDatabase builds its own, since every ODBC
    /// source is a different database. Dates use the full .NET DateTime range.
    /// </summary>
    internal class ODBCConverterFactory : BaseConverterFactory
    {
        public ODBCConverterFactory(ODBCDatabase database) : base(database)
        {
            RegisterTypeConverter(typeof(DateTime), new BaseDateTimeConverter(database, DateTime.MinValue, DateTime.MaxValue));
            RegisterTypeConverter(typeof(Date), new BaseDateConverter(database, DateTime.MinValue, DateTime.MaxValue));
        }
    }
}

/*
 * Both constructors give BaseConverter the same primary-key field type and settings; the
 * parameterless one reads the global DynamicORM.DatabaseDriver at the time it is constructed.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Converter for primary key fields.
    /// </summary>
    [DataContract]
    public class KeyFieldConverter : BaseConverter
    {
        public KeyFieldConverter()
            : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_PK_Field, true, null, null, 254)
        {
        }

        public KeyFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_PK_Field, true, null, null, 254)
        {
        }
    }
}

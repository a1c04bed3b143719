/*
 * Converter for t_NonUnicode_String columns. No size is given to the base constructor; SetSize
 * later overwrites the inherited size field, and null is accepted.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [DataContract]
    public class FixedLengthNonUnicodeStringFieldConverter : BaseConverter
    {
        public FixedLengthNonUnicodeStringFieldConverter() :
            base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_NonUnicode_String, true) 
        { 
        }
        public FixedLengthNonUnicodeStringFieldConverter(IORMDatabaseInterface driver) :
            base(driver, DataBaseFieldType.t_NonUnicode_String, true)
        {
        }
        public void SetSize(int? size)
        {
            this.size = size;
        }
    }
}

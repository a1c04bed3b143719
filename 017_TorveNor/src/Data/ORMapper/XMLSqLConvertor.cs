/*
 * Converter for t_XML fields, with the same BaseConverter arguments in both constructors; CanSort
 * always returns false.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Converter for XML fields. XML fields can not be sorted.
    /// </summary>
    [DataContract]
    public class XMLSqLConvertor : BaseConverter
    {
        public XMLSqLConvertor()
            : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_XML, true, null, null, null)
        {
        }

        public override bool CanSort()
        {
            return false;
        }

        public XMLSqLConvertor(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_XML, true, null, null, null)
        {
        }
    }
}

/*
 * Pairs an ORM entity to import with its import order and related raw data bytes.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public class ImportEntityInfo
    {
        public IORMEntity Entity { get; set; }
        public int ImportOrder { get; set; }
        public byte[] RelatedData { get; set; }
    }
}

using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// Entity of the batch insert tests with no staging table: its batches are bulk copied into
    /// "test_bulk_insert".
    /// </summary>
    [ORMEntity]
    public class TestBulkInsert : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string Id { get; set; }

        [ORMField]
        public string Name { get; set; }
    }
}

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
        private string id;

        [ORMField]
        private string name;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}

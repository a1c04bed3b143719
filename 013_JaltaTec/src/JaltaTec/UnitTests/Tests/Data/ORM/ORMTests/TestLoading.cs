using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// Entity of the batch insert tests that goes through a staging table (TestLoadingStaging),
    /// stored in "test_loading".
    /// </summary>
    [ORMEntity]
    public class TestLoading : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string Id { get; set; }

        [ORMField]
        public string Name { get; set; }
    }
}

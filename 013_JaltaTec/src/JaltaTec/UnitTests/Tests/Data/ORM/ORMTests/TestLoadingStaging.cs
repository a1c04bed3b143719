using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// Staging table of TestLoading ("test_loading_staging"): its rows carry TestLoading's fields and
    /// the batch they were copied in with, until the batch is merged into "test_loading".
    /// </summary>
    [ORMEntity]
    public class TestLoadingStaging : TestLoading, IStagingORMEntity
    {
        [ORMField]
        public string StagingBatchUniqueId { get; set; }
    }
}

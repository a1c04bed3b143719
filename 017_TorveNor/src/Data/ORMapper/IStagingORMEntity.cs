namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Marks the staging table type of an entity type: batch inserts of the entity go into the
    /// staging table by bulk copy and are merged from there into the entity's table. All rows of
    /// one batch carry the same StagingBatchUniqueId.
    /// </summary>
    public interface IStagingORMEntity
    {
        string StagingBatchUniqueId { get; set; }
    }
}

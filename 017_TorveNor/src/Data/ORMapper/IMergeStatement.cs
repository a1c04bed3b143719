namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Marks a statement that runs as one MERGE of a source table into a target table.
    /// </summary>
    public interface IMergeStatement
    {
    }
}

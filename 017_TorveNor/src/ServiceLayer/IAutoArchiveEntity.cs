namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// An archived entity whose rows the platform archives automatically.
    /// </summary>
    public interface IAutoArchiveEntity : IArchivedEntity
    {
    }
}

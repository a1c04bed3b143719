using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// An entity whose field changes are always tracked and audited (see ChangedEntityUtilities).
    /// </summary>
    public interface IChangedEntity : IORMEntity
    {
    }
}

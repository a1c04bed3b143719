using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.AuditService;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    ///     This allows entities to have custom applied audit records
    /// </summary>
    public interface IAuditEntity : IORMEntity
    {
        ///<summary>
        ///     This will register the method to be persisted as an audit record.
        ///     If this returns false the audit record will not be saved.
        ///</summary>
        ///<param name="type">Represents the type of change that is currently being made</param>
        ///<returns>True if the audit should be persisted</returns>
        bool AuditRecord(ChangeType type, out string notes);
    }
}

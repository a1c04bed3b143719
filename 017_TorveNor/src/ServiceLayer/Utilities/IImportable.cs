/*
 * Two import hooks for an entity being imported: CheckBeforeImport and ImportEntityCompleted.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IImportable
    {
        void ImportEntityCompleted();
        void CheckBeforeImport();
    }
}

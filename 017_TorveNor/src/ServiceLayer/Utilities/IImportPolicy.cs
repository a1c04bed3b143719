/*
 * Decides whether an object is imported and whether its header data counts as modified.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IImportPolicy
    {
        bool ImportObject();
        bool ConsiderObjectModified(EntityHeaderData data);
    }
}

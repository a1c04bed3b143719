/*
 * Lets an entity place itself before other entities or before folders during import, and compare
 * its sort order.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IImportOrder
    {
        bool BeforeOtherEntities();
        bool BeforeFolders();
        int CompareSortOrder(IORMEntity obj);
    }
}

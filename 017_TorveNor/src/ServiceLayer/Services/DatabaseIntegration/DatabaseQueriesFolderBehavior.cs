/*
 * Folder behavior that accepts only DatabaseQuery entities; CanAddEntity refuses every other
 * entity.
 */
using TorveNor.ServiceLayer.Services.DBQuery;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    class DatabaseQueriesFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is DatabaseQuery;
        }

    }
}

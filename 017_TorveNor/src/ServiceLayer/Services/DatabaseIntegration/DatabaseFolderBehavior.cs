using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    /// <summary>
    /// Folder of one database connection (its DatabaseData); it holds the table, view, procedure
    /// and query definitions made on that database.
    /// </summary>
    public class DatabaseFolderBehavior : DefaultFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is AbstractDatabaseDefinition;
        }
    }
}

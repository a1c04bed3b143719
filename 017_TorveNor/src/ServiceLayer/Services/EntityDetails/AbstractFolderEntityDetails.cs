/*
 * Builds the serializable detail view of a folder-held entity. It extends the generic details with
 * the entity's own name, the inner HTML of its description body and, where the entity is linked to
 * a history folder, one history line per stored backup. GetHistory reads that history folder
 * through the ORM and formats each modification date in the current user's culture.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region AbstractFolderEntityDetails

    [DataContract]
    public class AbstractFolderEntityDetails : PlatformEntityDetails
    {
        [DataMember]
        public DetailsHistory[] History { get; set; }

        public AbstractFolderEntityDetails()
        {
            
        }

        /// <summary>
        /// The base constructor has already filled name, description and properties; the name and
        /// description are then overwritten here with the folder entity's own values.
        /// </summary>
        public AbstractFolderEntityDetails(AbstractFolderEntity folderEntity) : base(folderEntity)
        {
            this.EntityDescription = folderEntity.EntityDescription.GetBodyInnerHtml();
            this.EntityName = folderEntity.EntityName;
            // A history folder gets no History of its own. History also stays null when no history
            // folder ID is set.
            if (!folderEntity.IsHistoryFolder() && folderEntity.HistoryFolderID != null)
            {
                this.History = GetHistory(folderEntity);
            }

        }

        /// <summary>
        /// Returns null rather than an empty array when the history folder cannot be fetched or has
        /// no entity list. The dates are turned into strings here, so clients receive text that is
        /// already localised.
        /// </summary>
        private DetailsHistory[] GetHistory(AbstractFolderEntity abstractFolderEntity)
        {
            var ormHistory = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
            var fromDB = ormHistory.Fetch(abstractFolderEntity.HistoryFolderID);

            var folderEntities = fromDB?.AllFolderEntities;

            if (folderEntities == null)
                return null;

            return
                folderEntities.Select(backup => new DetailsHistory
                {
                    ModifiedBy = backup.ModifiedBy,
                    ModifiedDate =
                        backup.ModifiedDate.ToString(
                            UserContextHolder.GetCurrent().GetUserCulture())
                }).ToArray();
        }
    }
    #endregion
}

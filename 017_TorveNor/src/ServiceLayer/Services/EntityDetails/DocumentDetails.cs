/*
 * Adds document-specific fields to the folder-entity details: the document type, plus two flags
 * that say whether the current account may edit or open the document.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using FolderPermission = TorveNor.ServiceLayer.Services.Folder.FolderPermission;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region DocumentDetails

    [DataContract]
    public class DocumentDetails : AbstractFolderEntityDetails
    {
        [DataMember]
        public bool CanEdit { get; set; }
        [DataMember]
        public bool CanOpen { get; set; }
        [DataMember]
        public string DocumentType { get; set; }
        
        public DocumentDetails()
        {
            
        }

        /// <summary>
        /// The permission is looked up under a system context, for the current user's account, on
        /// the folder that holds the document.
        /// </summary>
        public DocumentDetails(TorveNor.ServiceLayer.Services.Document.Document document) : base(document)
        {
            var permission =  FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), document.EntityFolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            this.DocumentType = document.DocumentType;
            // This is true only when every bit of the CanEdit flag is set in the effective
            // permission. For example, with a flag value of 4 and a permission of 6, 4 & (4 & 6) =
            // 4, so the result is true. With a permission of 2 the result is 0, so it is false.
            this.CanEdit = (((int) FolderPermission.CanEdit) & (((int) FolderPermission.CanEdit) & ((int) permission))) == ((int) FolderPermission.CanEdit);
            this.CanOpen = (((int) FolderPermission.CanOpen) & (((int) FolderPermission.CanOpen) & ((int) permission))) == ((int) FolderPermission.CanOpen);

        }
    }
    #endregion
}

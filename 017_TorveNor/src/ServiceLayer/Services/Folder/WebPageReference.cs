/*
 * Persisted folder entry that points at a web page. It holds the URL and whether it is relative to
 * the web host. It records which identifiers to pass (session, folder, user, user email), the
 * parameter name for each, and the page's position among the folder's pages. Fields are stored by
 * the ORM in the "web_page_reference" table and marked writable, while the matching properties
 * carry the data contract. GetActions offers rename, delete and reorder actions to users with edit
 * permission on the containing folder, and each action calls into WebPageService.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [ORMEntity("web_page_reference", OldName="entity_web_page_reference")]
    [DataContract]
    [Writable]
    [Exportable]
    public class WebPageReference : AbstractFolderEntity
    {
        /// <summary>
        /// The page id is the primary key of the stored row.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string webPageID;

        [DataMember]
        public string WebPageID
        {
            get { return webPageID; }
            set { webPageID = value; }
        }

        [ORMField]
        [WritableValue]
        private string url;

        [DataMember]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        [ORMField]
        [WritableValue]
        private bool isRelativeToWebHost;

        [DataMember]
        public bool IsRelativeToWebHost
        {
            get { return isRelativeToWebHost; }
            set { this.isRelativeToWebHost = value; }
        }


        /// <summary>
        /// The four Pass flags default to false, so no identifier is passed until one is set.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool passSessionID;

        [DataMember]
        public bool PassSessionID
        {
            get { return passSessionID; }
            set { this.passSessionID = value; }
        }

        [ORMField]
        [WritableValue]
        private bool passFolderID;

        [DataMember]
        public bool PassFolderID
        {
            get { return passFolderID; }
            set { this.passFolderID = value; }
        }

        [ORMField]
        [WritableValue]
        private bool passUserID;

        [DataMember]
        public bool PassUserID
        {
            get { return passUserID; }
            set { this.passUserID = value; }
        }

        [ORMField]
        [WritableValue]
        private bool passUserEmailAddress;

        [DataMember]
        public bool PassUserEmailAddress
        {
            get { return passUserEmailAddress; }
            set { this.passUserEmailAddress = value; }
        }

        /// <summary>
        /// Each parameter name starts with a default used when no other name is stored.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string sessionIDName = "SessionID";

        [DataMember]
        public string SessionIDName
        {
            get { return sessionIDName; }
            set { this.sessionIDName = value; }
        }

        [ORMField]
        [WritableValue]
        private string folderIDName = "FolderID";

        [DataMember]
        public string FolderIDName
        {
            get { return folderIDName; }
            set { this.folderIDName = value; }
        }

        [ORMField]
        [WritableValue]
        private string userEmailAddressName = "UserEmailAddress";

        [DataMember]
        public string UserEmailAddressName
        {
            get { return userEmailAddressName; }
            set { this.userEmailAddressName = value; }
        }

        [ORMField]
        [WritableValue]
        private string userIDName = "UserID";

        [DataMember]
        public string UserIDName
        {
            get { return userIDName; }
            set { this.userIDName = value; }
        }

        /// <summary>
        /// Stored in the page_order column. GetActions compares it with the folder's next and
        /// minimum page order to decide which move actions to offer.
        /// </summary>
        [ORMField("page_order", OldNameWasDefault=true)]
        [WritableValue]
        private int order;

        [DataMember]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// Looks up the effective permission of the user's account on the containing folder, using
        /// a system user context for the lookup. Permission stays None when the page has no folder,
        /// so such a page yields an empty action list.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> results = new List<BaseActionType>();

            FolderPermission permission = FolderPermission.None;
            if (!string.IsNullOrEmpty(EntityFolderID))
                permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);

            // Bitwise test: the permission must include the CanEdit bit, and any other bits do not
            // matter.
            if ((FolderPermission.CanEdit & permission) == FolderPermission.CanEdit)
            {
                // The rename prompt is prefilled with the current EntityName and is not offered
                // for group selections.
                GetStringAction changeNameAction = new GetStringAction("Change Name", "Changes Page Name", WebPageService.Instance.SetWebPageName, "Change Name", "Name", this.EntityName, GetTextType.ShortText);
                changeNameAction.AllowGroupActions = false;
                results.Add(changeNameAction);
                // Deleting asks for a yes/no confirmation and then runs RemoveWebPageCallback.
                results.AddRange(new BaseActionType[]
				{
					new YesNoAction("Delete", "Removes Web Page", new InvokeServiceMethod(WebPageReference.RemoveWebPageCallback), "Remove Web Page", "Are you sure you want to remove this Web Page")
				});
                // Move Up is offered while order + 1 is below the next free order. With next order
                // 5, a page at 3 gets it (4 < 5) and the page at 4 does not.
                if (this.order + 1 < ViewPagesHelper.GetNextPageOrder(this.EntityFolderID))
                {
                    results.Add(new SimpleAction("Move Up", "Move Page Up", new InvokeServiceMethod(WebPageService.Instance.MoveUp)));
                }
                // Move Down is offered while order is above the folder's minimum. With minimum 0,
                // every page except the one at 0 gets it.
                if (this.order > ViewPagesHelper.GetMinPageOrder(this.EntityFolderID))
                {
                    results.Add(new SimpleAction("Move Down", "Move Page Down", new InvokeServiceMethod(WebPageService.Instance.MoveDown)));
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Static callback wrapped in InvokeServiceMethod for the delete action; it hands deletion
        /// to WebPageService.
        /// </summary>
        public static void RemoveWebPageCallback(AbstractUserContext userContext, string entityId)
        {
            WebPageService.Instance.Delete(userContext, entityId);
        }
    }
}

/*
 * Represents a module right that grants audit-history access and can be deleted when it is shown
 * against an account or group. GetEditActions records the account or group being edited in
 * rightsEntity. When the caller may administrate this right type, it also offers a Delete action
 * bound to DeleteRights. DeleteRights removes the right from that owner through the matching
 * service and deletes the stored record. AfterDelete uses the same rightsEntity to revoke open
 * permission on the auditing folder, so both methods depend on GetEditActions having run first on
 * this instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Administration
{
    [DataContract]
    public class CanSeeAuditHistory : AbstractModuleRights
    {
        /// <summary>
        /// Owner account or group of this right. It is set only by GetEditActions and read by
        /// DeleteRights and AfterDelete, so it stays null on an instance where no edit actions were
        /// requested.
        /// </summary>
        private IORMEntity rightsEntity = null;
        
        public override BaseActionType[] GetEditActions(AbstractUserContext userContext,IORMEntity entity)
        {
            // Recorded before the actions are built because the Delete callback receives only a
            // context and an id string, not the owning entity.
            this.rightsEntity = entity;
            List<BaseActionType> result = new List<BaseActionType>();
            Account acc = userContext.GetAccount();
            // Without administrate permission for this right type the array comes back empty, so
            // no Delete option is offered.
            if (VerifyCanAdministrate(this.GetType(), acc))
            {
                result.Add(new OkCancelAction("Delete", "Deletes Audit History module right", "Audit History Module Right", new InvokeServiceMethod(this.DeleteRights), "Delete Audit History Module Right", "Delete Audit History Module Right"));
            }
            return result.ToArray();
        }
        private void DeleteRights(AbstractUserContext usercontext,string entityid)
        {
            // If no owner was recorded, the owner-side removal is skipped but the stored record is
            // still deleted below.
            if (rightsEntity != null)
                {
                    if (rightsEntity is TorveNor.ServiceLayer.Services.Accounts.Account)
                    {
                        // The service identifies the right to remove by this class's full type
                        // name.
                        AccountService.Instance.RemoveModuleRights(usercontext,(rightsEntity as Account ).AccountID,typeof(CanSeeAuditHistory).FullName );
                    }
                    // Checked as a separate if rather than else-if, so an owner that is neither
                    // type skips both removal calls.
                    if (rightsEntity is TorveNor.ServiceLayer.Services.Accounts.Group )
                    {
                        TorveNor.ServiceLayer.Services.Groups.GroupService.Instance.RemoveModuleRights(usercontext,(rightsEntity as Group ).GroupId,typeof(CanSeeAuditHistory).FullName );
                    }
                }
            // Runs whether or not an owner was recorded.
            ORM<CanSeeAuditHistory> orm = new ORM<CanSeeAuditHistory>();
            orm.Delete(this);
        }
        public static bool CheckUserCanSeeAuditHistory(AbstractUserContext userContext)
        {
            // True when the account holds any rights object of this type; this right has no
            // further flags to check.
            return userContext.GetAccount().GetUserRights(typeof(CanSeeAuditHistory)) != null;
        }
        public override string ToString()
        {
            return string.Format("CanSeeAuditHistory");
        }
        public override void AfterDelete()
        {
            base.AfterDelete();
            // Nothing is revoked when no owner was recorded on this instance.
            if (this.rightsEntity != null)
            {
                if (rightsEntity is Account)
                {
                    // Masks the folder permission with CanOpen, so revocation happens only when
                    // that bit is set; a permission holding CanOpen plus other flags still
                    // matches, one without CanOpen is left alone.
                    if ((FolderService.Instance.GetAccountPermission(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, (this.rightsEntity as Account).AccountID) & FolderPermission.CanOpen) == FolderPermission.CanOpen)
                    {
                        FolderService.Instance.RevokeAccountPermission(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, (this.rightsEntity as Account).AccountID);
                    }
                }
                else
                {
                    // Any owner that is not an Account takes this branch and is cast to Group.
                    if ((FolderService.Instance.GetGroupPermission(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, (this.rightsEntity as Group).GroupId) & FolderPermission.CanOpen) == FolderPermission.CanOpen)
                    {
                        FolderService.Instance.RevokeGroupPermission(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, (this.rightsEntity as Group).GroupId);
                    }
                }
            }
        }
    }
}

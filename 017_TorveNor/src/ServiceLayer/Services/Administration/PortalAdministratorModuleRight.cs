/*
 * Stores a portal-administrator module right as a persisted record of boolean flags. Each flag is
 * exposed as a serialized, classified property that gates one administrative capability. The
 * static Verify methods fetch the account's rights object of this type and return true only when
 * it exists and the matching flag is set, so an account without this right fails every check.
 * GetEditActions records the owning account or group and, for callers allowed to administrate this
 * right type, offers Delete, bound to DeleteRights, and Edit, bound to EditPortalRights, which
 * stores the edited object. GetActions passes through the base class actions and treats a null
 * result as empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
namespace TorveNor.ServiceLayer.Services.Administration
{
    /// <summary>
    /// Mapped to the portal_admin_module_right table; OldName gives the mapper an alternate table
    /// name.
    /// </summary>
    [ORMEntity("portal_admin_module_right", OldName = "module_right_portal_administrator_module_right")]
    [DataContract]
    public class PortalAdministratorModuleRight : AbstractModuleRights
    {
        /// <summary>
        /// Owner account or group set by GetEditActions and read by DeleteRights. It has no
        /// ORMField attribute, so it is not persisted with the flags.
        /// </summary>
        private IORMEntity rightsEntity = null;
        /// <summary>
        /// On a newly constructed right the flags without an initializer start false and the others
        /// start true. Add users, add groups, assign module rights and impersonate any user are
        /// therefore off, and the remaining seven capabilities are on.
        /// </summary>
        [ORMField]
        private bool canAddUsers;
        [ORMField]
        private bool canAddGroups;
        [ORMField]
        private bool canDeleteUsers = true;
        [ORMField]
        private bool canDeleteGroups = true;
        [ORMField]
        private bool canAssignModuleRights;
        [ORMField]
        private bool canAskForSessions = true;
        [ORMField]
        private bool canSetPasswords = true;
        [ORMField]
        private bool canImpersonateAnyUser;
        [ORMField]
        private bool canManageDefaultPages = true;
        [ORMField]
        private bool canSeeBrowseView = true;
        [ORMField]
        private bool canManageInstances = true;

        /// <summary>
        /// Every property here has the same classification heading; the attribute's last argument
        /// gives the display order, running from 0 for this one to 10 for CanManageInstances.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Add Users", 0)]
        public bool CanAddUsers
        {
            get { return this.canAddUsers; }
            set { this.canAddUsers = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Add Groups", 1)]
        public bool CanAddGroups
        {
            get { return this.canAddGroups; }
            set { this.canAddGroups = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Delete Users", 2)]
        public bool CanDeleteUsers
        {
            get { return this.canDeleteUsers; }
            set { this.canDeleteUsers = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Delete Groups", 3)]
        public bool CanDeleteGroups
        {
            get { return this.canDeleteGroups; }
            set { this.canDeleteGroups = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Assign Module Rights", 4)]
        public bool CanAssignModuleRights
        {
            get { return this.canAssignModuleRights; }
            set { this.canAssignModuleRights = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Impersonate Any User", 5)]
        public bool CanImpersonateAnyUser
        {
            get { return this.canImpersonateAnyUser; }
            set { this.canImpersonateAnyUser = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Ask For Sesions", 6)]
        public bool CanAskForSessions
        {
            get { return this.canAskForSessions; }
            set { this.canAskForSessions = value; }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Set Passwords", 7)]
        public bool CanSetPasswords
        {
            get { return this.canSetPasswords; }
            set { this.canSetPasswords = value; }
        }
         
        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Manage Default Pages",8)]
        public bool CanManageDefaultPages
		{
			get { return this.canManageDefaultPages; }
			set { this.canManageDefaultPages = value; }
		}

        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can See Browse View",9)]
        public bool CanSeeBrowseView
		{
			get { return this.canSeeBrowseView; }
			set { this.canSeeBrowseView = value; }
		}

        [DataMember]
        [PropertyClassification(new string[] { "Portal Admin Module Rights" }, "Can Manage Instances", 10)]
        public bool CanManageInstances
		{
			get { return this.canManageInstances; }
			set { this.canManageInstances = value; }
		}

        /// <summary>
        /// Adds no actions of its own; copies the base actions into a new array and returns an
        /// empty array when the base returns null.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext,EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            BaseActionType[] typesArray = base.GetActions(userContext,types);
            if (typesArray != null)
            {
                actions.AddRange(typesArray);
            }
            return actions.ToArray();
        }
        /// <summary>
        /// Callback for the Delete action built in GetEditActions; the owner to update comes from
        /// rightsEntity, not from the entityid argument.
        /// </summary>
        private void DeleteRights(AbstractUserContext usercontext,string entityid)
        {
            
            if (rightsEntity != null)
            {
                // Any owner that is not an Account falls into the else branch and is cast to
                // Group.
                if (rightsEntity is TorveNor.ServiceLayer.Services.Accounts.Account)
                {
                    // The service identifies the right to remove by this class's full type name.
                    AccountService.Instance.RemoveModuleRights(usercontext, (rightsEntity as Account).AccountID, typeof(PortalAdministratorModuleRight).FullName);
                }
                else
                {
                    TorveNor.ServiceLayer.Services.Groups.GroupService.Instance.RemoveModuleRights(usercontext, (rightsEntity as Group).GroupId, typeof(PortalAdministratorModuleRight).FullName);
                }
            }
            // The stored record is deleted even when no owner was recorded.
            ORM<PortalAdministratorModuleRight> orm = new ORM<PortalAdministratorModuleRight>();
            orm.Delete(this);
        }
        /// <summary>
        /// Receives the object from the Edit action and stores that object; anything other than a
        /// PortalAdministratorModuleRight makes the cast throw InvalidCastException.
        /// </summary>
        private void EditPortalRights(AbstractUserContext usercontext, object obj)
        {
            ORM<PortalAdministratorModuleRight> orm = new ORM<PortalAdministratorModuleRight>();
            PortalAdministratorModuleRight porAdmin = (PortalAdministratorModuleRight)obj;
            orm.Store(porAdmin);
        }
        /// <summary>
        /// For example, an account with no rights object of this type gets false, and one whose
        /// right has CanAddUsers set gets true; the other Verify methods follow the same pattern
        /// for their own flag.
        /// </summary>
        public static bool VerifyCanAddUsers(Account account)
        {
            // A null result is treated as not permitted by the check on the next line.
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanAddUsers);
        }
        public static bool VerifyCanAddGroups(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanAddGroups);
        }
        public static bool VerifyCanAssignModuleRights(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanAssignModuleRights);
        }
        public static bool VerifyCanAskForSessions(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanAskForSessions);
        }
        public static bool VerifyCanSetPasswords(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanSetPasswords);
        }
        public static bool VerifyCanImpersonateAnyUser(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanImpersonateAnyUser);
        }

        public static bool VerifyCanManageDefaultPages(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanManageDefaultPages);
        }
        public static bool VerifyCanManageInstances(Account account)
        {
            PortalAdministratorModuleRight pam = account.GetUserRights<PortalAdministratorModuleRight>();
            return (pam != null && pam.CanManageInstances);
        }
        
        /// <summary>
        /// Returns a fixed label regardless of which flags are set.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PortalAdministratorModule");
        }
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetEditActions(AbstractUserContext userContext, IORMEntity entity)
        {
            // Recorded so that DeleteRights knows whose right to remove.
            this.rightsEntity = entity;
            List<BaseActionType> result = new List<BaseActionType>();
            Account acc = userContext.GetAccount();
            // Callers without administrate permission for this type get an empty array and can
            // neither delete nor edit.
            if (VerifyCanAdministrate(this.GetType(), acc))
            {
                result.Add(new OkCancelAction("Delete", "Deletes portal administrator module right", "Portal Administrator Module Right", new InvokeServiceMethod(this.DeleteRights), "Delete Portal Administrator Module Right", "Delete Portal Administrator Module Right"));
                // The edit dialog's OK action is named SAVE and CancelActionName is set to null;
                // EditPortalRights persists the submitted object.
                result.Add(new EditObjectAction(typeof(PortalAdministratorModuleRight),"Edit", "Edits portal administrator module right", "Portal Administrator Module Right", "Edit PortalAdministratorModuleRight", this, new SetValueDelegate(this.EditPortalRights)) { OkActionName = "SAVE", CancelActionName = null});
            }
            return result.ToArray();
        }
    }
}

/*
 * Defines the module settings entity for case management, with one nullable flag stored through an
 * ORM field. AllCasesFolderBehavior reads it through ModuleSettingsAccessor to decide whether the
 * root case folder is visible. GetActions offers an Edit action only to accounts with
 * administrative standing over the settings.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    public class CaseManagementSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Null means unset, and AllCasesFolderBehavior treats unset as false.
        /// </summary>
        [ORMField]
        private bool? showRootCaseFolder = null;

        public CaseManagementSettings()
        {
            EntityName = "Case Management Settings";
        }

        [PropertyClassification("Show Root Case Folder", 0)]
        public bool? ShowRootCaseFolder
        {
            get
            {
                return showRootCaseFolder;
            }
            set
            {
                showRootCaseFolder = value;
            }
        }

        /// <summary>
        /// Edit is offered when the account has CanAdministrate on the settings' folder, holds
        /// PortalAdministratorModuleRight, or is an administrator; otherwise an empty array is
        /// returned.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            // The permission is computed for the settings entity's own folder under a system
            // context.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            if ((((int)FolderPermission.CanAdministrate & (int)permission) == (int)FolderPermission.CanAdministrate) || (account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator()))                
            {
                return
                    new BaseActionType[]{
                new EditEntityAction(typeof(CaseManagementSettings), "Edit", ""){IsDefaultGridAction = true},
                };

            }
            else
            {
                return new BaseActionType[0];
            }
        }

        /// <summary>
        /// Fetches the settings through the module settings accessor.
        /// </summary>
        public void Initialize()
        {
            CaseManagementSettings settings = ModuleSettingsAccessor<CaseManagementSettings>.GetSettings();
        }
    }
}

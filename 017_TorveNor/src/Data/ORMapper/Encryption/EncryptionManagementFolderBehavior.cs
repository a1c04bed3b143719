/*
 * Controls how the encryption administration system folder behaves. It decides which key-rotation
 * actions a permitted user sees, which four view pages the folder offers, which page opens first,
 * and two status values added to the folder view data. The action list and the status values both
 * come from the same static checks on EncryptionKeyRotationFlowSteps: whether the encrypted-data
 * prefix exists, whether encryption issues exist, and the latest key change history record. Before
 * the pages are returned, the two encryption entity types are fetched through a new DynamicORM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.Encryption
{
    
    public class EncryptionManagementFolderBehavior : SystemFolderBehavior
    {
        
        /// <summary>
        /// Configuration storage IDs for the view pages built in GetViewPages; each page pairs one
        /// ID with its display name.
        /// </summary>
        public readonly string KEY_ROTATION_DASH_PAGE_ID = "f5f3d70e-d431-11e9-950b-2816a86d07ee";
        public readonly string KEY_INFORMATION_PAGE_ID = "d21e2fc4-7a9c-11ea-a9e7-04d4c4555838";
        public readonly string KEY_DATA_PAGE_NAME = "Keys";
        public readonly string KEY_ROTATION_ISSUES_PAGE_ID = "00907fb5-d8e5-11e9-950b-2816a86d07ee";
        public readonly string ISSUES_PAGE_NAME = "Encryption Issues";
        public readonly string KEY_ROTATION_ISSUES_HISTORY_PAGE_ID = "1bf01df5-228a-11ea-997d-802bf91c4178";
        public readonly string ISSUES_RESOLUTION_HISTORY_NAME = "Issue Resolution History";
        /// <summary>
        /// Flow name used by the upgrade action that is offered while the encrypted-data prefix
        /// does not exist yet.
        /// </summary>
        public readonly string ENCRYPTION_DATA_UPGRADE_FLOW = "KEY.ROTATION.UPGRADE.WORKFLOW";
        
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;
        public override bool CanBeRecent => false;
        
        /// <summary>
        /// Builds the action list from scratch, so proposedActions and types are ignored. A user
        /// who fails the permission check gets an empty array.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account userAccount = UserContextHolder.GetCurrent().GetAccount();

            // Access needs administrator status, or the portal administrator right together with
            // CanAdd permission on this folder. The right alone is not enough.
            if (userAccount.IsAdministrator() || ((userAccount.GetUserRights<PortalAdministratorModuleRight>() != null) && FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, userAccount, FolderPermission.CanAdd)))
            {

                // Rotation is offered only after the data upgrade has produced the prefix, so
                // before that the upgrade flow is the only action.
                if (!EncryptionKeyRotationFlowSteps.EncryptedDataPrefixExists())
                {
                    actions.Add(
                        new RunUserFlowWithDataAction(
                        @"Start Data Upgrade to Support Encryption",
                        @"Starts the process of upgrading all encrypted data that exists so it can be validated",
                        null,
                        ENCRYPTION_DATA_UPGRADE_FLOW, 
                            new DataPair[0])
                        {DisplayType = ActionDisplayType.Primary});
                }
                else
                {
                    // With no history record the status is treated as Idle. Any other status text
                    // blocks rotation; the comparison is an exact, case-sensitive match.
                    EncryptionKeyChangeHistory lastKeyRotationContext = EncryptionKeyRotationFlowSteps.GetKeyRotationStatus();
                    string currentStatus = @"Idle";
                    if (lastKeyRotationContext != null)
                    {
                        currentStatus = lastKeyRotationContext.Status;
                    }
                    if (currentStatus.Equals(@"Idle"))
                    {
                        actions.Add(new RunUserFlowWithDataAction(
                            @"Start Encryption Key Rotation", 
                            @"Starts the process of rotating an encryption key and updating all data",
                            null,
                            @"KEY.ROTATION.WORKFLOW", new DataPair[0])
                            {DisplayType = ActionDisplayType.Primary}
                        );
                        
                        // Answering Yes invokes RunEncryptedDataTest as the callback.
                        actions.Add(new YesNoAction("Test Encryption Key Rotation", "Tests encryption key rotation by running a decrypt action and checking the data.",
                            RunEncryptedDataTest, "Start Test", "Hit 'Yes' to begin a test run of encrypted data.  Issues will show up in /System/Administration/Encryption.")
                            {DisplayType = ActionDisplayType.Primary});
                    }
                    else
                    {
                        // A running or unfinished rotation is shown as a read-only message holding
                        // the recorded status text.
                        actions.Add(
                            new DisplayStringAction(
                                "Key Rotation NOT Available",
                                currentStatus, currentStatus,
                                false, false)
                            {DisplayType = ActionDisplayType.Primary});
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The user context and entity ID passed by the action are not used; the test runs on a
        /// fresh flow-steps instance.
        /// </summary>
        private void RunEncryptedDataTest(AbstractUserContext userContext, string entityID)
        {
            new EncryptionKeyRotationFlowSteps().TestRunKeyRotation();
        }

        private void RunEncryptionValidityUpgrade(AbstractUserContext userContext, string entityID)
        {
            new EncryptionKeyRotationFlowSteps().RunOneTimeUpdateOfAllDatabaseData();
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // Runs before the pages are returned, so the history and issue types are fetched
            // through the ORM before any page uses them.
            EnsureEncryptionTypesHaveBeenInitializedInORM();

            return new ViewPageData[]{
                new SilverlightPortalPage(){
                    ConfigurationStorageID = KEY_ROTATION_DASH_PAGE_ID,
                    ViewPageName = "Key Rotation",
                    DisplayType = new DisplayType[]{DisplayType.Html, DisplayType.HtmlTablet, DisplayType.HtmlMobile}
                },
                new SilverlightPortalPage(){
                    ConfigurationStorageID = KEY_ROTATION_ISSUES_PAGE_ID,
                    ViewPageName = ISSUES_PAGE_NAME,
                    DisplayType = new DisplayType[]{DisplayType.Html, DisplayType.HtmlTablet, DisplayType.HtmlMobile}
                },
                new SilverlightPortalPage(){
                    ConfigurationStorageID = KEY_ROTATION_ISSUES_HISTORY_PAGE_ID,
                    ViewPageName = ISSUES_RESOLUTION_HISTORY_NAME,
                    DisplayType = new DisplayType[]{DisplayType.Html, DisplayType.HtmlTablet, DisplayType.HtmlMobile}
                },
                new SilverlightPortalPage(){
                    ConfigurationStorageID = KEY_INFORMATION_PAGE_ID,
                    ViewPageName = KEY_DATA_PAGE_NAME,
                    DisplayType = new DisplayType[]{DisplayType.Html, DisplayType.HtmlTablet, DisplayType.HtmlMobile}
                }
            };
        }

        private void EnsureEncryptionTypesHaveBeenInitializedInORM()
        {
            DynamicORM orm = new DynamicORM();
            orm.Fetch(typeof(EncryptionKeyChangeHistory), false);
            orm.Fetch(typeof(EncryptionKeyChangeIssue), false);
        }

        /// <summary>
        /// Opens on the issues page whenever encryption issues exist; otherwise the base folder's
        /// default page is used.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            if (EncryptionKeyRotationFlowSteps.DoAnyEncryptionIssuesExist())
            {
                return ISSUES_PAGE_NAME;
            }
            
            return base.GetDefaultPageName(folder);
        }

        /// <summary>
        /// Extends the base view data with KeyRotateStatus, which says whether rotation is
        /// possible, and KeyRotateActive, the latest history status.
        /// </summary>
        public override DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            List<DataPair> data = new List<DataPair>(base.GetAdditionalFolderViewData(f));
            string currentKeyRotationStatus = @"Not Currently Running";

            string rotateStatus = "Up to Date (Ready)";
            // Three outcomes. With no prefix, the upgrade message. With a prefix and issues,
            // "Rotation Not Available". With a prefix and no issues, "Key Rotation is Available".
            if (EncryptionKeyRotationFlowSteps.EncryptedDataPrefixExists())
            {
                if (EncryptionKeyRotationFlowSteps.DoAnyEncryptionIssuesExist())
                {
                    rotateStatus = "Rotation Not Available: Encryption Issues Exist";
                }
                else
                {
                    rotateStatus = "Key Rotation is Available";
                }
            }
            else
            {
                rotateStatus = "Cannot rotate encryption keys until encrypted data is upgraded.";
            }

            // Unlike GetFolderActions, a missing history record is reported here as "Not Currently
            // Running" rather than Idle.
            EncryptionKeyChangeHistory lastKeyRotationContext = EncryptionKeyRotationFlowSteps.GetKeyRotationStatus();
            if (lastKeyRotationContext != null)
            {
                currentKeyRotationStatus = lastKeyRotationContext.Status;
            }
            
            data.Add(new DataPair("KeyRotateStatus", rotateStatus));
            data.Add(new DataPair("KeyRotateActive", currentKeyRotationStatus));

            return data.ToArray();
        }

    }
}

/*
 * Tests folder-level permissions by creating a throwaway account and granting it permissions on
 * folders through the admin context. It then signs in as that account with password credentials to
 * see what the platform allows. The checks look at context-menu action names from
 * GetActionsForAnyEntity, entity listings from GetAllEntities, and whether a flow will run.
 * Because the admin context changes permissions between checks, the order of grant, check, change
 * and check is what each assertion relies on. Each test undoes its grants and deletes the account
 * in a finally block, and the inheritance test also deletes the folders it created.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Accounts;
using JaltaTec.UnitTests.Tests.Utilities;
using static TorveNor.Design.DesignerProjectFolder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Decisions.UnitTests.Tests.Portal
{
    /// <summary>
    /// The userContext inherited from the authenticated base class acts as the administrator for
    /// every grant, revoke, group and cleanup call in these tests.
    /// </summary>
    class FolderPermissionsTests : JaltaTec.UnitTests.Tests.Design.AuthenticatedTest
    {
        public FolderPermissionsTests() : base(true)
        {
        }

        /// <summary>
        /// This test is for out of the box entity, future implementation will remove the need for this test.
        /// </summary>
        public void BasicPermissionTest()
        {
            // This is the fixed ID of a folder that must already exist, because the test neither
            // creates nor deletes it.
            var folderId = "43a5b706-3f49-11e4-bee1-902b3460db21";
            // A fresh account is created per run so that no earlier grants affect the checks; it
            // is deleted in the finally block.
            var user = Helpers.GetNewAccount();
            var adminUserContext = userContext;

            try
            {
                // The new account joins the designers group before any folder permission is
                // granted, so the later checks show what each folder grant adds on top of that
                // membership.
                AccountService.Instance.AddAccountToGroups(adminUserContext, user.AccountID, new string[] { "DESIGNERS GROUP" });

                // The cast calls GetByID through the generic entity-service interface, and the
                // loaded folder supplies the FolderID used for the grants below.
                var dbFolder = ((TorveNor.ServiceLayer.IBaseEntityService<Folder>)FolderService.Instance).GetByID(adminUserContext, folderId);
                // Only CanEdit is granted here, so the user-side checks expect editing actions but
                // no delete action.
                FolderService.Instance.AddAccountPermission(adminUserContext, dbFolder.FolderID, user.AccountID, FolderPermission.CanEdit);
                // These credentials use the new account's email and password, so calls made with
                // them are judged by that account's permissions and not the admin's.
                var userPassCredentials = new PasswordCredentialsUserContext()
                {
                    UserID = user.EmailAddress,
                    Password = user.GetPassword(user)
                };

                // This asks only for context-menu actions on the folder, identified by the Folder
                // type's full name and the fixed ID.
                var actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, folderId, false);
                var deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, " Delete Folder action is present on folder when user have not 'CanDelete' permission");

                var setPropertiesAction = actions.FirstOrDefault(s => s.Name == "Set Name and Description");
                FrameworkUnitTestAssertion.Assert(setPropertiesAction != null, "Set Name and Description action is not present on folder even after user have 'CanEdit' permission");

                // The same query as the admin serves as a baseline: the admin should see both
                // Delete Folder and Set Name and Description on the same folder.
                actions = FolderService.GetActionsForAnyEntity(adminUserContext, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, folderId, false);
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction != null, "'Delete Folder' action is not present on folder even after user have 'CanDelete' permission");

                setPropertiesAction = actions.FirstOrDefault(s => s.Name == "Set Name and Description");
                FrameworkUnitTestAssertion.Assert(setPropertiesAction != null, "Set Name and Description action is not present on folder even after user have 'CanEdit' permission");

                // All of the account's grants on the folder are removed, so the flow run below is
                // attempted without CanUse.
                FolderService.Instance.RevokeAccountPermission(adminUserContext, folderId, user.AccountID);

                var flow = FlowEngine.GetFlow("2eac3bfe-a10b-11eb-97c6-0015834f336c"); // Execute flow folder path '\Decisions Studio\ExecutionTests'
                // This stays null if the run succeeds, and a null value fails the "is
                // BusinessRuleException" check, so a run that is not refused makes the test fail.
                Exception flowRunBreakException = null;
                try
                {
                    FlowExecutionService.Instance.RunSyncFlow(userPassCredentials, flow.Id);
                }
                catch (Exception ex)
                {
                    // The execution service is expected to wrap the rule failure, so the inner
                    // exception is kept for the type and message checks.
                    flowRunBreakException = ex.InnerException;
                }

                FrameworkUnitTestAssertion.Assert(flowRunBreakException is TorveNor.BusinessRuleException, "Fail: Expected to have BusinessRuleException on trying to use the flow for which user do not have CanUse permission");

                var exceptionMessage = "[BusinessRule] Must have 'Can Use' permission to execute Flow: " + flow.Name;
                // Contains is used rather than equality, so extra text around the expected message
                // is tolerated; the flow's Name is appended to match the message format.
                FrameworkUnitTestAssertion.Assert(flowRunBreakException.Message.Contains(exceptionMessage), $"Fail: Exception message not matching, Expected: {exceptionMessage}, Actual: {flowRunBreakException.Message}");

                // Granting CanUse after the refused run shows that this single permission is what
                // makes the same flow runnable for the same credentials.
                FolderService.Instance.AddAccountPermission(adminUserContext, dbFolder.FolderID, user.AccountID, FolderPermission.CanUse);
                var flowCompletedInstruction = FlowExecutionService.Instance.RunSyncFlow(userPassCredentials, flow.Id);

                // Only the first result item's OutputValue is read, and it must be a string equal
                // to the expected text.
                var result = (flowCompletedInstruction.ResultData.FirstOrDefault()).OutputValue as string;
                FrameworkUnitTestAssertion.Assert(result.Equals("Flow Run Successfully"), $"Fail: Flow run result data not matching");
            }
            finally
            {
                var userRecentPermission = FolderService.Instance.GetAccountEffectivePermission(adminUserContext, folderId, user.AccountID);
                if (userRecentPermission != FolderPermission.None)
                    FolderService.Instance.RevokeAccountPermission(adminUserContext, folderId, user.AccountID);

                // The account row is removed directly through the ORM instead of through the
                // account service.
                ORM<Account> orm = new ORM<Account>();
                orm.Delete(user);
            }
        }

        /// <summary>
        /// This test is for the extended entity (entity of type interface IExtendedEntityType).
        /// PORADM-322 - context menu actions shouldn't show for users without the CanAdministrate permission
        /// </summary>
        public void CanAdministrateFolderPermissionTest()
        {
            var user = Helpers.GetNewAccount();
            // This fixed folder must already exist and contain the flow below and an entity named
            // "History Folder Of Add Account Flow" that is hidden from plain viewers.
            var hiddenFolderId = "cbc29262-66b7-11eb-96f1-1c1b0d5450bd"; // Execute flow folder path '\Decisions Studio\ExecutionTests\CreateFolderPermissionFlows'
            var flowWithParentFolderId = "2b1fc273-66bc-11eb-96f1-1c1b0d5450bd"; // Execute flow folder path '\Decisions Studio\ExecutionTests\CreateFolderPermissionFlows\HistoryFolder\Add Account Flow'

            // Here userContext is named as the admin, and the user's own calls go through
            // userPassCredentials instead.
            var adminUserContext = userContext;
            try
            {
                AccountService.Instance.AddAccountToGroups(adminUserContext, user.AccountID, new string[] { "DESIGNERS GROUP" });
                var userPassCredentials = new PasswordCredentialsUserContext()
                {
                    UserID = user.EmailAddress,
                    Password = user.GetPassword(user)
                };
                // The studio portal flag is set before any call made as the user, so every listing
                // and action query in this test runs in that mode.
                userPassCredentials.StudioPortal = true;

                // The permission is set on the flow's parent folder and not on the flow, so the
                // action checks show how the folder grant governs actions on the flow it contains.
                FolderService.Instance.SetAccountPermission(adminUserContext, hiddenFolderId, user.AccountID, FolderPermission.CanView);

                // must have no actions for flow as it's parent folder only has CanView permission
                // test for actions only on one flow as others are similarly tested for parent folder without CanView permission
                var actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName, flowWithParentFolderId, false);

                // entire test on flows
                var entities = FolderService.Instance.GetAllEntities(userPassCredentials, hiddenFolderId);
                // Both queries above ran under CanView alone, so none of the edit, delete or copy
                // actions should appear for the flow.
                FrameworkUnitTestAssertion.AssertIsNull(actions.FirstOrDefault(s => s.Name == "Edit Flow"), "Fail: 'Edit Flow' action is should not be present on flow entity as it's parent folder only has CanView permission");
                FrameworkUnitTestAssertion.AssertIsNull(actions.FirstOrDefault(s => s.Name == "Delete Flow"), "Fail: 'Delete Flow' action is should not be present on flow entity as it's parent folder only has CanView permission");
                FrameworkUnitTestAssertion.AssertIsNull(actions.FirstOrDefault(s => s.Name == "Copy Flow"), "Fail: 'Copy Flow' action is should not be present on flow entity as it's parent folder only has CanView permission");
                // The hidden entity is checked by its display name in the folder listing taken
                // under CanView.
                FrameworkUnitTestAssertion.AssertIsNull(entities.FirstOrDefault(s => s.EntityName == "History Folder Of Add Account Flow"), "Fail: Test folder should not show hidden entities as it only has CanView permission");

                // The same folder is moved to CanAdministrate, and the same two queries are
                // repeated so the results differ only by this grant.
                FolderService.Instance.SetAccountPermission(adminUserContext, hiddenFolderId, user.AccountID, FolderPermission.CanAdministrate);

                // must have all actions for flow as it's parent folder has CanAdministrate permission
                // test for actions only on one flow as others are similarly tested for parent folder without CanView permission
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName, flowWithParentFolderId, false);

                // entire test on flows
                entities = FolderService.Instance.GetAllEntities(userPassCredentials, hiddenFolderId);
                FrameworkUnitTestAssertion.AssertNotNull(actions.FirstOrDefault(s => s.Name == "Edit Flow"), "Fail: 'Edit Flow' action is should be present on flow entity as it's parent folder has CanAdministrate permission");
                FrameworkUnitTestAssertion.AssertNotNull(actions.FirstOrDefault(s => s.Name == "Delete Flow"), "Fail: 'Delete Flow' action is should be present on flow entity as it's parent folder has CanAdministrate permission");
                FrameworkUnitTestAssertion.AssertNotNull(actions.FirstOrDefault(s => s.Name == "Copy Flow"), "Fail: 'Copy Flow' action is should be present on flow entity as it's parent folder has CanAdministrate permission");
                // CanAdministrate should also reveal the hidden entity that was missing from the
                // listing under CanView.
                FrameworkUnitTestAssertion.AssertNotNull(entities.FirstOrDefault(s => s.EntityName == "History Folder Of Add Account Flow"), "Fail: Test folder should show hidden entities as it has CanAdministrate permission");
            }
            finally
            {
                // Unlike the other tests, this revoke does not check the effective permission
                // first.
                FolderService.Instance.RevokeAccountPermission(adminUserContext, hiddenFolderId, user.AccountID);
                ORM<Account> orm = new ORM<Account>();
                orm.Delete(user);
            }
        }

        /// <summary>
        /// PORADM-381 - hidden entities show for users without the CanView permission
        /// </summary>
        public void CanSeeHiddenFolderPermissionTest()
        {
            var user = Helpers.GetNewAccount();
            var adminUserContext = userContext;
            var hiddenFolderId = "cbc29262-66b7-11eb-96f1-1c1b0d5450bd"; // Execute flow folder path '\Decisions Studio\ExecutionTests\CreateFolderPermissionFlows'
            
            // Group membership and credentials are set up before the try, so the finally cleanup
            // runs only once the try block is entered.
            AccountService.Instance.AddAccountToGroups(adminUserContext, user.AccountID, new string[] { "DESIGNERS GROUP" });
            var userPassCredentials = new PasswordCredentialsUserContext()
            {
                UserID = user.EmailAddress,
                Password = user.GetPassword(user)
            };

            try
            {
                userPassCredentials.StudioPortal = true;

                // CanUse alone is expected to list the folder's visible entities but not the
                // hidden one.
                FolderService.Instance.SetAccountPermission(adminUserContext, hiddenFolderId, user.AccountID, FolderPermission.CanUse);
                var entities = FolderService.Instance.GetAllEntities(userPassCredentials, hiddenFolderId);
                FrameworkUnitTestAssertion.AssertIsNull(entities.FirstOrDefault(s => s.EntityName == "History Folder Of Add Account Flow"), "Fail: Test folder should not show hidden entities as it only has CanView permission");

                // FolderPermission values combine bitwise, so this grant keeps CanUse and adds
                // CanViewHidden, which is expected to reveal the hidden entity.
                FolderService.Instance.SetAccountPermission(adminUserContext, hiddenFolderId, user.AccountID, FolderPermission.CanUse | FolderPermission.CanViewHidden);
                entities = FolderService.Instance.GetAllEntities(userPassCredentials, hiddenFolderId);
                FrameworkUnitTestAssertion.AssertNotNull(entities.FirstOrDefault(s => s.EntityName == "History Folder Of Add Account Flow"), "Fail: Test folder should show hidden entities as it has CanAdministrate permission");
            }
            finally
            {
                // The remaining permission is read through the user's own credentials, whereas
                // BasicPermissionTest asks on the account's behalf through the admin context.
                var userRecentPermission = FolderService.Instance.GetMyAccountEffectivePermission(userPassCredentials, hiddenFolderId);
                if (userRecentPermission != FolderPermission.None)
                    FolderService.Instance.RevokeAccountPermission(adminUserContext, hiddenFolderId, user.AccountID);

                ORM<Account> orm = new ORM<Account>();
                orm.Delete(user);
            }
        }

        /// <summary>
        /// This test creates its own parent and child folders, so it depends on no fixed IDs. It
        /// checks that a child with inheritance disabled gains Delete Folder from its own
        /// CanAdministrate grant, and that re-enabling inheritance removes that action again.
        /// </summary>
        public void DisablePermissionsInheritenceTest()
        {
            var user = Helpers.GetNewAccount();
            var adminUserContext = userContext;

            // A new GUID becomes the folder ID, so repeated runs do not collide; both folders use
            // the DesignerProjectFolder type.
            var parentFolderId = FolderService.Instance.CreateRootFolder(adminUserContext, Guid.NewGuid().ToString(), "ParentFolder", typeof(TorveNor.Design.DesignerProjectFolder).FullName);
            // The folders are created before the try, so a failure while creating them skips the
            // account cleanup in the finally block.
            var childFolderId = FolderService.Instance.CreateSubFolder(adminUserContext, Guid.NewGuid().ToString(), "ChildFolder", typeof(TorveNor.Design.DesignerProjectFolder).FullName, parentFolderId);
            try
            {
                AccountService.Instance.AddAccountToGroups(adminUserContext, user.AccountID, new string[] { "DESIGNERS GROUP" });
                // The parent grant leaves out CanDelete and CanAdministrate, so neither folder
                // should offer Delete Folder at first.
                FolderService.Instance.AddAccountPermission(adminUserContext, parentFolderId, user.AccountID, FolderPermission.CanUse | FolderPermission.CanAddReference | FolderPermission.CanView);
                var userPassCredentials = new PasswordCredentialsUserContext()
                {
                    UserID = user.EmailAddress,
                    Password = user.GetPassword(user)
                };

                // check parent folder actions
                var actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, parentFolderId, false);
                var deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, "'Delete Folder' action is present on folder even after user dosn't have 'CanDelete' permission");

                // The child folder is granted nothing directly, so finding it in the sub-folder
                // listing depends on the grant inherited from the parent.
                var childFolder = FolderService.Instance.GetSubFolders(userPassCredentials, parentFolderId).FirstOrDefault(s => s.FolderID == childFolderId);
                FrameworkUnitTestAssertion.AssertNotNull(childFolder, "Sub folder with the name: 'ChildFolder' should be present");

                // now on sub folder
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, childFolderId, false);
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, "'Delete Folder' action is present on folder even after user dosn't have 'CanDelete' permission");

                // Inheritance is disabled before the child's own grant is added, so the child's
                // permissions come only from its direct CanAdministrate grant.
                FolderService.Instance.DisablePermissionInheritance(adminUserContext, childFolderId);
                FolderService.Instance.AddAccountPermission(adminUserContext, childFolderId, user.AccountID, FolderPermission.CanAdministrate);

                // check actions for parent folder
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, parentFolderId, false);
                // The parent keeps its original grant, so the child's CanAdministrate must not add
                // Delete Folder to the parent.
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, "'Delete Folder' action is present on folder even after user dosn't have 'CanDelete' permission");

                // check actions for child folder
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, childFolderId, false);
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction != null, "'Delete Folder' action is not present on folder even after user has 'CanAdministrate' permission");

                // After inheritance is re-enabled, the child is expected to lose Delete Folder
                // even though its direct CanAdministrate grant is never revoked.
                FolderService.Instance.EnablePermissionInheritance(adminUserContext, childFolderId);

                // check actions for parent folder
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, parentFolderId, false);
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, "'Delete Folder' action is present on folder even after user dosn't have 'CanDelete' permission");

                // check actions for child folder
                actions = FolderService.GetActionsForAnyEntity(userPassCredentials, new EntityActionType[] { EntityActionType.ContextMenu }, typeof(Folder).FullName, childFolderId, false);
                deleteAction = actions.FirstOrDefault(s => s.Name == "Delete Folder");
                FrameworkUnitTestAssertion.Assert(deleteAction == null, "'Delete Folder' action is present on folder even after user dosn't have 'CanDelete' permission");
            }
            finally
            {
                // The account is deleted before the folders; the account's folder grants are not
                // revoked separately here.
                ORM<Account> orm = new ORM<Account>();
                orm.Delete(user);
                // Only the parent folder is deleted explicitly, and the child folder was created
                // beneath it.
                FolderService.Instance.DeleteFolder(adminUserContext, parentFolderId, false);
            }
        }
    }
}

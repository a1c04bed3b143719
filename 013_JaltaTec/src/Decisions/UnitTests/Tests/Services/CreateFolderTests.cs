/*
 * Tests folder creation through the common action service against a shared parent folder that
 * Setup fetches or stores under a fixed id and TearDown deletes. Each create test goes through
 * CreateFolderByAction. It runs the create action with client events ignored, then looks the new
 * folder up among root folders or among the parent's children. It then checks the folder's name
 * and behavior type and deletes it in a finally block. Another test walks the public
 * IFolderBehavior types and expects an "Add" create action on the parent for each one users may
 * set. A nested behavior class supplies such a type.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ClientEvents;
using JaltaTec.UnitTests.Tests.Design;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.UnitTests.Tests.Services
{
    public class CreateFolderTests : AuthenticatedTest
    {
        /// <summary>
        /// Id of the parent folder; it also goes into every action unique name built here, so the
        /// create actions are the ones offered on this folder.
        /// </summary>
        public static readonly string TEST_DESIGNER_FOLDER_ID = "DESIGNER_FOLDER_ACTION_TEST";
        /// <summary>
        /// Static so Setup, TearDown and every test share one instance; Setup reassigns it each
        /// time.
        /// </summary>
        private static Folder designerTestFolder = null;

        public CreateFolderTests() : base(true)
        {
        }

        [UnitTestSetupMethod]
        public override void Setup()
        {
            base.Setup();
            ORM<Folder> folderORM = new ORM<Folder>();
            // Reuses the folder when it is already in storage, so Store is not called a second
            // time for the same id.
            if (!folderORM.Exists(TEST_DESIGNER_FOLDER_ID))
            {
                designerTestFolder = new Folder()
                {
                    EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21",
                    FolderID = TEST_DESIGNER_FOLDER_ID,
                    EntityName = "CreateFolderTests__DESIGNER_FOLDER",
                    FolderBehaviorType = typeof(DesignerProjectFolder).FullName
                };
                designerTestFolder.Store();
            }
            else
            {
                designerTestFolder = folderORM.Fetch(TEST_DESIGNER_FOLDER_ID);
            }
        }

        [UnitTestTeardownMethod]
        public override void TearDown()
        {
            base.TearDown();
            // Deletes the parent after each test whether Setup created or fetched it, so the next
            // Setup takes the store branch again.
            designerTestFolder.Delete();
        }

        public void CreateRootDesignerFolder() => CreateFolderByAction("__root_designer_folder", true, typeof(DesignerProjectFolder));
        public void CreateRootDefaultFolder() => CreateFolderByAction("__root_default_folder", true, typeof(DefaultFolderBehavior));
        public void CreateSubDesignerFolder() => CreateFolderByAction("__sub_designer_folder", false, typeof(DesignerProjectFolder));
        public void CreateSubDefaultFolder() => CreateFolderByAction("__sub_default_folder", false, typeof(DefaultFolderBehavior));
        /// <summary>
        /// When no action name is given, the parent's generic "Create Folder" action is used;
        /// callers pass a behavior-specific name to go through another action.
        /// </summary>
        private void CreateFolderByAction(string folderName, bool addAtRoot, Type folderBehaviorType, string actionUniqueName = null)
        {
            if (actionUniqueName == null)
            {
                actionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(TEST_DESIGNER_FOLDER_ID, typeof(Folder).FullName, "Create Folder");
            }
            // A lambda so the same lookup runs after creation and again in finally; root folders
            // are found by name through the folder service, subfolders by the first of the
            // parent's Folder children whose name matches exactly.
            Func<Folder> findFolder = () => addAtRoot
                ? FolderService.Instance.GetRootFolderByName(userContext, folderName)
                : designerTestFolder.GetEntitiesOfType<Folder>().FirstOrDefault(f => f.EntityName == folderName);
            try
            {   
                // The last argument is true only for DesignerProjectFolder; every other behavior
                // type, TestUserSettableFolderBehavior included, is passed as false.
                ClientEventsService.IgnoreClientEvents(() => CommonActionService.Instance.ProcessCreateFolderAction(userContext,
                    actionUniqueName, folderName, addAtRoot, folderBehaviorType == typeof(DesignerProjectFolder)));
                Folder folder = findFolder();
                FrameworkUnitTestAssertion.AssertNotNull(folder, $"Folder {folderName} is not found");
                FrameworkUnitTestAssertion.Assert(folder.EntityName == folderName, "Folder created with different name");
                FrameworkUnitTestAssertion.Assert(
                    folder.FolderBehaviorType == folderBehaviorType.FullName, 
                    $"Folder has a wrong behavior {folderBehaviorType.FullName}");
            }
            finally
            {
                // Runs even when an assertion throws, so a folder with this name is not left for
                // the next run to find; the null-conditional covers a create that produced
                // nothing.
                findFolder()?.Delete();
            }
        }

        public void HasActionsToCreateUserSettableFolderBehaviors()
        {
            // Entity actions are gathered once and reused for every behavior type below.
            var actions = designerTestFolder.GetActions(userContext, new EntityActionType[] { EntityActionType.Entity });
            var allFolderBehaviorTypes = TypeUtilities.FindAllPublicTypes(typeof(IFolderBehavior), true);
            foreach (var behaviorType in allFolderBehaviorTypes)
            {
                IFolderBehavior folderBehavior = FolderUtilities.CreateBehaviorInstance(behaviorType);
                // Only behaviors users may set are checked, and those meant for the primary action
                // are skipped, so no "Add" action is required for them.
                if (folderBehavior.CanBeSetByUser() && !CreateFolderHelper.ShouldBeCreatedByPrimaryAction(behaviorType))
                {
                    // A match needs all three: a CreateFolderAction, the category "Add", and
                    // exactly this behavior type.
                    var hasAction = actions.Any(a => (a is CreateFolderAction action) 
                        && a.Category == "Add" && action.BehaviorType == behaviorType);
                    FrameworkUnitTestAssertion.Assert(hasAction, $"Action to create {behaviorType} is not found");
                }
            }
        }
        public void CreateTestUserSettableFolderBehavior()
        {
            // Builds the unique name of the "Add" action for TestUserSettableFolderBehavior on the
            // parent, so both folders below go through that action instead of the default one.
            string behaviorActionId = ActionIdentifierHelper.MakeEntityActionUniqueName(TEST_DESIGNER_FOLDER_ID,
                typeof(Folder).FullName,
                "TestUserSettableFolderBehavior",
                "Add",
                "Entity [User Defined]");
            CreateFolderByAction("__root_test_user_settable_folder", true, typeof(TestUserSettableFolderBehavior), actionUniqueName: behaviorActionId);
            CreateFolderByAction("__sub_test_user_settable_folder", false, typeof(TestUserSettableFolderBehavior), actionUniqueName: behaviorActionId);
        }
    }

    /// <summary>
    /// A public behavior that reports it can be set by users, giving
    /// CreateTestUserSettableFolderBehavior a user-settable type to create.
    /// </summary>
    public class TestUserSettableFolderBehavior : DefaultFolderBehavior
    {
        public override bool CanBeSetByUser() => true;
    }
}

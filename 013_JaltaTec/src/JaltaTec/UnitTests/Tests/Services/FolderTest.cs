/*
 * Tests folder operations against a shared fixture folder with the fixed id FOLDER_ID. The setup
 * method creates that folder under a fixed parent when it is absent, and the teardown method
 * deletes it. The tests log in through Helpers to get an admin session context, drive
 * FolderService, ConfigurationStorageService and FlowUtilitiesCore, and read results back through
 * GetByID. MoveToFolderTest and CopyDesignerFolder create a form named TestForm inside the fixture
 * folder and delete what they created in finally blocks. DeleteFolderWithDependencies instead
 * relies on two folders that must already exist in the data store.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class FolderTest : IUnitTest
    {
        /// <summary>
        /// Admin session set in SetupMethod; every test passes it to its service calls, so none of
        /// them can work until setup has run.
        /// </summary>
        SessionUserContext adminUserContext;

        /// <summary>
        /// Id of the fixture folder; all tests share it, and TeardownMethod deletes the folder by
        /// this id.
        /// </summary>
        public static readonly string FOLDER_ID = "FOLDER_ACTION_TEST";

        /// <summary>
        /// Logs in first, then creates the fixture folder only if no Folder with FOLDER_ID exists,
        /// so an existing folder with that id is reused unchanged, with whatever parent and name it
        /// already has.
        /// </summary>
        [UnitTestSetupMethodAttribute]
        public void SetupMethod()
        {
            adminUserContext = Helpers.LoginAndGetSessionUserContext();
            if (!new ORM<Folder>().Exists(FOLDER_ID))
            {
                Folder _newFolder = new Folder();
                // MoveToFolderTest asserts this parent id before it moves the folder, and
                // DeleteFolderWithDependencies searches under the same parent.
                _newFolder.EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21";
                _newFolder.FolderID = FOLDER_ID;
                _newFolder.EntityName = "FolderActionTest";
                // The behavior is stored as the type's full name string, the same form that
                // CreateRootFolder receives in MoveToFolderTest.
                _newFolder.FolderBehaviorType = typeof(DefaultFolderBehavior).FullName;
                _newFolder.Store();
            }
        }

        /// <summary>
        /// The first GetByID result is discarded. The folder is fetched again after
        /// SetNameAndDescription so the asserts read the stored name and description rather than an
        /// object loaded before the change.
        /// </summary>
        public void SetNameAndDescription()
        {
	        Folder folder = FolderService.Instance.GetByID(adminUserContext, FOLDER_ID);
	        FolderService.Instance.SetNameAndDescription(adminUserContext, FOLDER_ID, "SetNameAndDescriptionTestFolder", "For Testing SetNameAndDescription");
	        folder = FolderService.Instance.GetByID(adminUserContext, FOLDER_ID);

	        FrameworkUnitTestAssertion.Assert(folder.EntityName == "SetNameAndDescriptionTestFolder", 
		        "Folder name does't matched. Expected : 'SetNameAndDescriptionTestFolder' and Actual : '" + folder.EntityName + "'");
	        FrameworkUnitTestAssertion.Assert(folder.EntityDescription == "For Testing SetNameAndDescription",
		        "Folder description does't matched. Expected : 'For Testing SetNameAndDescription' and Actual : '" + folder.EntityDescription + "'");
        }


        /// <summary>
        /// newFolderId and entity start as null and are declared outside the try, so the finally
        /// block can delete whatever was created even when an assertion throws midway; if a step
        /// fails before they are assigned, Delete receives null.
        /// </summary>
        public void MoveToFolderTest()
        {
            string newFolderId = null;
            AbstractFolderEntity entity = null;

            try
            {
                Folder folder = FolderService.Instance.GetByID(adminUserContext, FOLDER_ID);

                // Creates a form named TestForm inside the fixture folder; after the move, the
                // test looks for it under the same folder object to show that contents travel with
                // the folder.
                ConfigurationStorageService.Instance.CreateForm(adminUserContext, FOLDER_ID, "TestForm");

                FrameworkUnitTestAssertion.Assert(folder.EntityFolderID == "43a5b706-3f49-11e4-bee1-902b3460db21",
                    "Entity Folder Id does't match. Expected : '43a5b706-3f49-11e4-bee1-902b3460db21' and Actual : '" + folder.EntityFolderID + "'");

                newFolderId = FolderService.Instance.CreateRootFolder(adminUserContext, "MOVE_TO_FOLDER_TEST", "MoveToTestFolder", typeof(DefaultFolderBehavior).FullName);

                // Moves the fixture folder, identified by its type's full name and its entity id,
                // under the new root folder; the assertion then reads EntityFolderID from the
                // folder object loaded before the move, not from a fresh GetByID.
                FolderService.Instance.MoveToFolder(adminUserContext, typeof(Folder).FullName, folder.GetEntityId(), newFolderId);
                FrameworkUnitTestAssertion.Assert(folder.EntityFolderID == newFolderId, "Entity Folder Id does't matched. Expected : '" + newFolderId + "' and Actual : '" + folder.EntityFolderID + "'");

                entity = folder.AllFolderEntities.FirstOrDefault(s => s.EntityName == "TestForm");
                FrameworkUnitTestAssertion.Assert(entity != null, "After moving folder, Folder entity does not get moved");

                // After the move back to root level, EntityFolderID is expected to be null, the
                // same value that a root-level copy gets in CopyDesignerFolder.
                FolderService.Instance.MoveAsRootFolder(adminUserContext, FOLDER_ID);
                FrameworkUnitTestAssertion.Assert(folder.EntityFolderID == null, "Entity Folder Id does't matched. Expected : 'null' and Actual : '" + folder.EntityFolderID + "'");
            }
            finally
            {
                // Removes the form and the temporary root folder; the fixture folder itself is
                // left for TeardownMethod.
                new ORM<AbstractFolderEntity>().Delete(entity);
                new ORM<Folder>().Delete(newFolderId);
            }
        }

        /// <summary>
        /// Copies the fixture folder twice and passes one shared keys dictionary to both copies.
        /// The first copy goes into FOLDER_ID itself, and the second copies the first with a null
        /// parent, which the asserts treat as root level.
        /// </summary>
        public void CopyDesignerFolder()
        {
            Dictionary<string, string> keys = new Dictionary<string, string>();
            string destinationFolder = null;
            string tempFolder = null;
            AbstractFolderEntity entity = null;

            try
            {
                ConfigurationStorageService.Instance.CreateForm(adminUserContext, FOLDER_ID, "TestForm");

                // The arguments are source folder, new name, destination parent and keys; the
                // returned id names the new folder, which the asserts require to differ from the
                // source id.
                destinationFolder = FlowUtilitiesCore.DeepCopyDesignerProject(FOLDER_ID, "CopyDesignerTestFolder", FOLDER_ID, keys);

                Folder destinationFolderObject = FolderService.Instance.GetByID(adminUserContext, destinationFolder);
                FrameworkUnitTestAssertion.Assert(destinationFolderObject.EntityFolderID == FOLDER_ID, "Entity Folder Id does't matched. Expected : '" + FOLDER_ID + "' and Actual : '" + destinationFolderObject.EntityFolderID + "'");
                FrameworkUnitTestAssertion.Assert(destinationFolderObject.EntityName == "CopyDesignerTestFolder", "Folder Name does't matched. Expected : 'CopyDesignerTestFolder' and Actual :'" + destinationFolderObject.EntityName + "'");
                FrameworkUnitTestAssertion.Assert(destinationFolderObject.FolderID != FOLDER_ID, "After copying " + "Designer Project".ToLower() + ", Folder id should be changed");

                entity = destinationFolderObject.AllFolderEntities.FirstOrDefault(s => s.EntityName == "TestForm");
                FrameworkUnitTestAssertion.Assert(entity != null, "After copying " + "Designer Project".ToLower() + ", entities does not get copied");

                // The second copy starts from the first copy and passes null as the parent, so the
                // asserts below expect EntityFolderID to be null.
                tempFolder = FlowUtilitiesCore.DeepCopyDesignerProject(destinationFolder, "CopyToRootTestFolder", null, keys);

                Folder tempFolderObject = FolderService.Instance.GetByID(adminUserContext, tempFolder);
                FrameworkUnitTestAssertion.Assert(tempFolderObject.EntityFolderID == null, "Entity Folder Id does't matched. Expected : 'null' and Actual : '" + tempFolderObject.EntityFolderID + "'");
                FrameworkUnitTestAssertion.Assert(tempFolderObject.EntityName == "CopyToRootTestFolder", "Folder Name does't matched. Expected : 'CopyToRootTestFolder' and Actual :'" + tempFolderObject.EntityName + "'");
                FrameworkUnitTestAssertion.Assert(tempFolderObject.FolderID != destinationFolder, "After copying " + "Designer Project".ToLower() + ", Folder id should be changed");
            }
            finally
            {
                // Deletes the TestForm found in the first copy and then both copied folders; each
                // variable stays null if its step was never reached.
                new ORM<AbstractFolderEntity>().Delete(entity);
                new ORM<Folder>().Delete(destinationFolder);
                new ORM<Folder>().Delete(tempFolder);
            }
        }

        /// <summary>
        /// Precondition: folders folderId1 and folderId2 must already exist, and the test neither
        /// creates nor restores them. Deleting only folderId1 is expected to remove folderId2 as
        /// well, as the final null checks on both ids show.
        /// </summary>
        public void DeleteFolderWithDependencies()
        {
            string folderId1 = "11e9af07-c02b-11ea-aa40-408d5c973c5c"; // Tests have folderId1 and folderId2 dependency
            string folderId2 = "df068648-3d20-11ea-a952-000d3a219d2d";
            Folder folder1 = FolderService.Instance.GetByID(adminUserContext, folderId1);
            Folder folder2 = FolderService.Instance.GetByID(adminUserContext, folderId2);
            FrameworkUnitTestAssertion.AssertNotNull(folder1, "Folder with id: " + folderId1 + " should be present");
            FrameworkUnitTestAssertion.AssertNotNull(folder2, "Folder with id: " + folderId2 + " should be present");

            // Delete FolderId1 first
            FolderService.Instance.Delete(adminUserContext, folderId1);

            // Make sure folderId1 is removed from the parent folder descendants
            Folder childFolder = FolderService.Instance.GetFolderByParentIDAndName(adminUserContext, "43a5b706-3f49-11e4-bee1-902b3460db21", folder1.FolderName);
            // The lookup runs under the same parent id that SetupMethod assigns, using the name
            // read from folder1 before the delete; that name is still available on the in-memory
            // object.
            FrameworkUnitTestAssertion.AssertIsNull(childFolder, "Folder with name: " + folder1.FolderName + " should be not be present in folder tree");

            // Make sure both folders has been deleted.
            folder1 = FolderService.Instance.GetByID(adminUserContext, folderId1);
            // Both folders are fetched again after the single Delete call; a null result for
            // folderId2 is what the test takes as the dependent folder having gone with folderId1.
            folder2 = FolderService.Instance.GetByID(adminUserContext, folderId2);
            FrameworkUnitTestAssertion.AssertIsNull(folder1, "Folder with id: " + folderId1 + " should be not be present in folder tree");
            FrameworkUnitTestAssertion.AssertIsNull(folder2, "Folder with id: " + folderId2 + " should be not be present in folder tree");
        }

        /// <summary>
        /// Deletes the fixture folder by id so the next SetupMethod finds none and creates it
        /// afresh with the known parent and name, undoing the rename done by SetNameAndDescription.
        /// </summary>
        [UnitTestTeardownMethodAttribute]
        public void TeardownMethod()
        {
            new ORM<Folder>().Delete(FOLDER_ID);
        }
    }
}

/*
 * Checks that listing the subfolders of a fixed test folder, filtered to the Folder type, leaves
 * out folders hidden from the tree view and folders named as second-level ones. Each test first
 * stores a new folder under that test folder with a behavior whose ShowInTreeView returns false.
 * It then asserts on every returned folder, so a test that gets no results passes.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Design.EntityPicker {
    public class FolderPickerTests : IUnitTest {
        
        private const string TestFolderId = "44875790-7830-11eb-93b7-9eb6d0e0433d";

        public void GetSubFoldersWithFilters_Returns_OnlyVisibleFolders()
        {
            CreateFolderHiddenInTree();
            var folders = FolderService.Instance.GetSubFoldersWithFilters(UserContextHolder.GetCurrent(), new EntityTypeInfo[]{ new(){EntityTypeName = typeof(Folder).ToString()}}, TestFolderId, new string[0]);
            foreach (var folder in folders)
            {
               FrameworkUnitTestAssertion.Assert(TorveNor.Utilities.FolderUtilities.IsVisibleInTreeView(folder.Folder) ,"Folder id:" + folder.FolderID + ", name: " + folder.FolderName + " should not be returned");    
            }
        }

         public void GetSubFoldersWithFilters_Returns_OnlyOneLevelOfSubFolders()
        {
            CreateFolderHiddenInTree();
            var folders = FolderService.Instance.GetSubFoldersWithFilters(UserContextHolder.GetCurrent(), new EntityTypeInfo[]{ new(){EntityTypeName = typeof(Folder).ToString()}}, TestFolderId,new string[0]);
            foreach (var folder in folders)
            {
               // The test passes as long as no returned folder name contains "level 2"; the test
               // itself creates no such folder.
               FrameworkUnitTestAssertion.Assert(!folder.FolderName.Contains("level 2") ,"Folder: " + folder.FolderName + " should NOT be returned for current Tree Node level");    
            }
        }

        private void CreateFolderHiddenInTree()
        {
            Folder folder = new()
            {
                EntityName = "Folder " + Guid.NewGuid(),
                FolderBehaviorType = typeof(TestHiddenInTreeFolderBehavior).FullName,
                EntityFolderID = TestFolderId
            };
            folder.Store();
        }
    }

    /// <summary>
    /// Folders refer to this class by its full type name in FolderBehaviorType, so any folder given
    /// this behavior reports false for ShowInTreeView.
    /// </summary>
    public class TestHiddenInTreeFolderBehavior : DefaultFolderBehavior
    {
        public override bool? ShowInTreeView()
        {
            return false;
        }
    }
}

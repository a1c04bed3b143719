/*
 * These tests check that deep copying a designer project through
 * FlowUtilitiesCore.DeepCopyDesignerProject yields a separate project holding copies of the
 * source's flow structures. Three tests call the copy directly with fixed source ids, and the
 * returned id is taken as the new project folder. That folder is then checked through the entity
 * cache, folder contents, case editor states and ElementRegistrationAssertion.AssertProjectCopy.
 * CloneStep instead runs a flow that makes the copy and finds it by name. Tests that get hold of a
 * copy delete it in a finally block, whether or not their assertions passed.
 */
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.DataStructure.CaseEditor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.EntityID;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using GdFolder = TorveNor.ServiceLayer.Services.Folder.Folder;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    [FrameworkUnitTestCategory("Configuration Storage")]
    public class CopyDesignerProjectTests : IUnitTest
    {
        /// <summary>
        /// Source project id: the first argument to DeepCopyDesignerProject and the source given to
        /// AssertProjectCopy.
        /// </summary>
        private static string ROOT = "bf0c1294-5f02-11e6-bd72-48e244f620f6";

        /// <summary>
        /// Passed as the third copy argument, as the only entry of the trailing array, and as the
        /// third argument of AssertProjectCopy.
        /// </summary>
        private static string WORKING = "c7530475-5f02-11e6-bd72-48e244f620f6";

        public void DeepCopy()
        {
            // Precondition: the source type must already be in the cache, or the later checks
            // would say nothing about the copy.
            FrameworkUnitTestAssertion.AssertNotNull(EntityCache<SimpleFlowStructure>.GetCache().GetByIdWithFetch("UnitTests.DeepCopyTest.MyType", false), "Type missing before");
            // The next entity ID names the new project and is also built into every mapped type
            // id, so the copied type ids follow from it.
            string newFolderName = EntityIDService.Instance.GetNextID(new SystemUserContext(), "Test");
            // Maps each source type id to its copy's id; if the ID were "Test7", MySubType_Data
            // would map to "UnitTests.DeepCopyTest.Test7SubType".
            Dictionary<string, string> typeMap = new Dictionary<string, string>();
            typeMap["UnitTests.DeepCopyTest.MyType"] = "UnitTests.DeepCopyTest." + newFolderName;
            typeMap["UnitTests.DeepCopyTest.MySubType_Data"] = "UnitTests.DeepCopyTest." + newFolderName + "SubType";
            typeMap["UnitTests.DeepCopyTest.MyTest"] = "UnitTests.DeepCopyTest." + newFolderName + "MyTestType";
            // The returned string is treated as the new folder's id; it is listed with
            // GetEntitiesInFolder below.
            string result = FlowUtilitiesCore.DeepCopyDesignerProject(CopyDesignerProjectTests.ROOT, newFolderName, CopyDesignerProjectTests.WORKING, typeMap, new[] { CopyDesignerProjectTests.WORKING });
            // The original type must still exist after the copy.
            FrameworkUnitTestAssertion.AssertNotNull(EntityCache<SimpleFlowStructure>.GetCache().GetById("UnitTests.DeepCopyTest.MyType"), "Type missing");
            FrameworkUnitTestAssertion.AssertNotNull(EntityCache<SimpleFlowStructure>.GetCache().GetById("UnitTests.DeepCopyTest." + newFolderName), "New Type missing");
            SimpleFlowStructure dataType = EntityCache<SimpleFlowStructure>.GetCache().GetById("UnitTests.DeepCopyTest." + newFolderName);
            FrameworkUnitTestAssertion.Assert(dataType.Children.Length > 3, "Children missing");
            // At least one member of the copied type must point at the mapped sub type, so
            // references inside copied types are rewritten through typeMap.
            FrameworkUnitTestAssertion.Assert(dataType.Children.FirstOrDefault((DefinedDataTypeDataMember c) => c.RelatedToDataType.Equals("UnitTests.DeepCopyTest." + newFolderName + "SubType")) != null, "Child type mapping wrong");
            // The copied folder must hold exactly two SimpleFlowStructure entities.
            FrameworkUnitTestAssertion.Assert(GdFolder.GetEntitiesInFolder<SimpleFlowStructure>(result).Length == 2, "Children are in folder");
            ElementRegistrationAssertion.AssertProjectCopy(ROOT, result, WORKING);
        }

        public void SimpleDeepCopyProjectTest()
        {
            string sourceFolderId = "5170f80b-a0c6-11ea-b12f-9078415702bb";
            string sourceProjectId = "d8b84b7f-96bd-11ea-b12c-9078415702bb";

            // Stays null if the copy throws, so the finally block deletes only a copy that was
            // actually made.
            string copyProjectId = null;
            try
            {
                // An empty type map and a name with a fresh Guid, so each run's copy gets a
                // distinct name.
                copyProjectId = FlowUtilitiesCore.DeepCopyDesignerProject(sourceProjectId, "SimpleDeepCopy-" + Guid.NewGuid().ToString(), sourceFolderId, new Dictionary<string, string>(), new[] { sourceFolderId });
                ElementRegistrationAssertion.AssertProjectCopy(sourceProjectId, copyProjectId, sourceFolderId);
            }
            finally
            {
                if (copyProjectId != null)
                {
                    FolderService.Instance.Delete(UserContextHolder.GetCurrent(), copyProjectId);
                }
            }
        }

        public void DeepCopyCaseEntityTest()
        {
            string parentForCopyId = "6f3bbde1-6e61-11ea-b11a-9078415702be";
            string folderId = "8d5f7619-3616-11eb-9866-00155d0a0c43";
            string copyProjectId = null;
            try
            {
                Dictionary<string, string> typeMap = new Dictionary<string, string>();
                typeMap["DeepCopy1.TestCase"] = "UnitTests.DeepCopyCaseEntityTest.TestCase";
                // The copy runs inside IgnoreClientEvents; the lambda sets the captured
                // copyProjectId, which is how the finally block gets the id.
                ClientEventsService.IgnoreClientEvents(() =>
                {
                    copyProjectId = FlowUtilitiesCore.DeepCopyDesignerProject(folderId, "DeepCopyCaseEntityTest-" + Guid.NewGuid().ToString(), parentForCopyId, typeMap);
                });
                ElementRegistrationAssertion.AssertProjectCopy(folderId, copyProjectId);
                // The copied case entity type's states are read from the child folder named
                // "TestCase Configuration" under the copy.
                GdFolder caseEntityTypeCopyFolder = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), copyProjectId, "TestCase Configuration");
                ExpectedFolderStateDto[] states = CaseEditorService.Instance.GetStatesByExtentionFolderId(UserContextHolder.GetCurrent(), caseEntityTypeCopyFolder.FolderID);
                FrameworkUnitTestAssertion.Assert(states != null && states.Length == 4, "Expected 4 states.");
                // If no state is named "Started", the ?. chain yields null and the comparison with
                // 1 is false, so the assertion fails instead of throwing a NullReferenceException.
                FrameworkUnitTestAssertion.Assert(states.Where(s => s.StateName == "Started")?.FirstOrDefault()?.Steps.Length == 1, "Expected 1 stap for Started.");
                FrameworkUnitTestAssertion.Assert(states.Where(s => s.StateName == "State 1")?.FirstOrDefault()?.Steps.Length == 1, "Expected 1 stap for State1.");
            }
            finally
            {
                if (copyProjectId != null)
                {
                    FolderService.Instance.Delete(UserContextHolder.GetCurrent(), copyProjectId);
                }
            }
        }
        public void CloneStep()
        {
            string sourceProjectId = "b76861b8-79c4-11ea-b11f-9078415702bb";
            string sourceFolderId = "d3f3990e-7820-11ea-b11c-9078415702be";

            GdFolder folderSource = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), sourceProjectId);
            // Running this flow is what makes the clone; it is then looked for by name among the
            // folders in sourceFolderId, and the first match is used.
            FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), "49987c5c-b16c-11ea-b138-9078415702be");
            // find the clone folder
            GdFolder folderClone = GdFolder.GetEntitiesInFolder<GdFolder>(sourceFolderId).FirstOrDefault(f => f.EntityName == "Copy of SourceProject");
            // Asserting here, before the try, means the finally block never reads FolderID from a
            // null folderClone.
            FrameworkUnitTestAssertion.AssertNotNull(folderClone, "Clone project is not found");
            try
            {
                try
                {
                    // Any exception from the comparison, a failed assertion included, is passed on
                    // through AssertAlways with its full text.
                    ElementRegistrationAssertion.AssertProjectCopy(folderSource, folderClone);
                }
                catch (Exception e)
                {
                    FrameworkUnitTestAssertion.AssertAlways(e.ToString());
                }
            }
            finally
            {
                try
                {
                    // A failure while deleting the clone is also reported as an assertion failure
                    // and not thrown as it is.
                    FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), folderClone.FolderID, false);
                }
                catch (Exception e)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Error deleting folder: " + e);
                }
            }
        }
    }
}

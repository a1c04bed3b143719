using Decisions.DesignerRepository;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Decisions.DesignerRepository.UnitTests
{
    /// <summary>
    /// Each public method is a test case; every one builds its own disposable stub provider so no
    /// repository state leaks between cases.
    /// </summary>
    class RepositoryHelperTest : IUnitTest
    {
        #region GetModule  
        public void GetModuleNullName()
        {
            string[] moduleNames = { "mod1", "mod2" };
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitModules(moduleNames);
                try
                {
                    // If GetModule returns instead of throwing, nothing is asserted and the case
                    // passes.
                    RepositoryHelper.GetModule(provider.RepositoryFolderId, null, true);
                }
                catch (Exception ex)
                {
                    // Empty and null names are both expected to surface as ArgumentNullException;
                    // any other exception fails the test with its message.
                    if (ex is ArgumentNullException)
                        FrameworkUnitTestAssertion.Assert(true, "Module name can't be null");
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetModuleEmptyName()
        {
            string[] moduleNames = { "mod1", "mod2" };
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitModules(moduleNames);
                try
                {
                    RepositoryHelper.GetModule(provider.RepositoryFolderId, String.Empty, true);
                }
                catch (Exception ex)
                {
                    if (ex is ArgumentNullException)
                        FrameworkUnitTestAssertion.Assert(true, "Module name can't be empty");
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetModuleNotExist()
        {
            string[] moduleNames = { "mod1", "mod2" };
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitModules(moduleNames);
                string moduleName = "Module3";
                try
                {
                    RepositoryHelper.GetModule(provider.RepositoryFolderId, moduleName, true);
                }
                catch (Exception ex)
                {
                    // The missing-module case is recognised only by this message fragment, so
                    // rewording the exception text in GetModule breaks the test.
                    if (ex.Message.Contains("A project with name"))
                        FrameworkUnitTestAssertion.Assert(true, "Module with name {0} does not exist", moduleName);
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetModuleExists()
        {
            string[] moduleNames = { "mod1", "mod2" };
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitModules(moduleNames);
                string moduleName = "mod1";
                try
                {
                    RepositoryModule module = RepositoryHelper.GetModule(provider.RepositoryFolderId, moduleName, true);
                    // The lookup must return the module whose entity name matches exactly, not
                    // just any module from the folder.
                    FrameworkUnitTestAssertion.Assert(module.GetEntity().EntityName == moduleName, "Returns module with wrong name {0}", module.GetEntity().EntityName);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }
        #endregion

        #region GetBranch
        public void GetBranchNullName()
        {
            string[] branchNames = { "trunk", "branch1" };
            string moduleName = "module1";
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitBranches(moduleName, branchNames);
                try
                {
                    RepositoryHelper.GetBranch(provider.RepositoryFolderId, moduleName, null);
                }
                catch (Exception ex)
                {
                    if (ex is ArgumentNullException)
                        FrameworkUnitTestAssertion.Assert(true, "Branch name can't be null");
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetBranchEmptyName()
        {
            string[] branchNames = { "trunk", "branch1" };
            string moduleName = "module1";
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitBranches(moduleName, branchNames);
                try
                {
                    RepositoryHelper.GetBranch(provider.RepositoryFolderId, moduleName, String.Empty);
                }
                catch (Exception ex)
                {
                    if (ex is ArgumentNullException)
                        FrameworkUnitTestAssertion.Assert(true, "Branch name can't be empty");
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetBranchNotExist()
        {
            string[] branchNames = { "trunk", "branch1" };
            string moduleName = "module1";
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitBranches(moduleName, branchNames);
                string branchName = "Branch3";
                try
                {
                    RepositoryHelper.GetBranch(provider.RepositoryFolderId, moduleName, branchName);
                }
                catch (Exception ex)
                {
                    // As with modules, the missing-branch case is matched on message text, so the
                    // wording in GetBranch is part of the contract.
                    if (ex.Message.Contains("A branch with name"))
                        FrameworkUnitTestAssertion.Assert(true, "Branch with name {0} does not exist", branchName);
                    else
                        FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetBranchExists()
        {
            string[] branchNames = { "trunk", "branch1" };
            string moduleName = "module1";
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitBranches(moduleName, branchNames);
                string branchName = "branch1";
                try
                {
                    RepositoryBranch branch = RepositoryHelper.GetBranch(provider.RepositoryFolderId, moduleName, branchName);
                    FrameworkUnitTestAssertion.Assert(branch.GetEntity().EntityName == branchName, "Name {0} is not correct", branch.GetEntity().EntityName);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }
        #endregion

        #region GetResource
        /// <summary>
        /// The same resource id lives in two branches with different last revisions; lookup must be
        /// scoped by branch, giving R-2 in Trunk and R-6 in "branch".
        /// </summary>
        public void GetResourceEntityInTwoBranches()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                provider.Init();
                try
                {
                    RepositoryResource resource = RepositoryHelper.GetResource(provider.RepositoryFolderId, "module1", "Trunk", "ResourceId1", "Folder");
                    FrameworkUnitTestAssertion.Assert(resource.LastRevisionId == "R-2", "Returns resource with wrong LastRevisionId {0}", resource.LastRevisionId);
                    // FolderName carries the branch name, which proves the Trunk copy was returned
                    // rather than the branch copy.
                    FrameworkUnitTestAssertion.Assert(resource.FolderName == "Trunk", "Returns resource from another branch");
                    resource = RepositoryHelper.GetResource(provider.RepositoryFolderId, "module1", "branch", "ResourceId1", "Folder");
                    FrameworkUnitTestAssertion.Assert(resource.LastRevisionId == "R-6", "Returns resource with wrong LastRevisionId {0}", resource.LastRevisionId);
                    FrameworkUnitTestAssertion.Assert(resource.FolderName == "branch", "Returns resource from another branch");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        /// <summary>
        /// A resource present only in another branch must come back as null, not as an exception.
        /// </summary>
        public void GetResourceEntityNotExistinBranch()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                provider.Init();
                try
                {
                    RepositoryResource resource = RepositoryHelper.GetResource(provider.RepositoryFolderId, "module1", "branch", "ResourceId7", "Folder");
                    FrameworkUnitTestAssertion.Assert(resource == null, "Resource does not exit in branch");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }
        /// <summary>
        /// An empty trunk must also yield null rather than throwing.
        /// </summary>
        public void GetResourceFromEmptyBranch()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                provider.InitEmptyTrunk();
                try
                {
                    RepositoryResource resource = RepositoryHelper.GetResource(provider.RepositoryFolderId, "module1", "Trunk", "ResourceId7", "Folder");
                    FrameworkUnitTestAssertion.Assert(resource == null, "Resource does not exit in branch");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }
        #endregion

        public void GetResourceFileTest1()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                RepositoryResource resource = provider.GetResourceForTest1();

                //test 1
                try
                {
                    // A null revision id means the latest file; for this data that is R-3, and
                    // asking for R-3 explicitly must give the same file.
                    var file = RepositoryHelper.GetFileForResource(resource, null);
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-3", "Returns resource file with wrong RevisionId {0}", file.RevisionId);
                    file = RepositoryHelper.GetFileForResource(resource, "R-3");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-3", "Returns resource file with wrong RevisionId {0}", file.RevisionId);
                    file = RepositoryHelper.GetFileForResource(resource, "R-2");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-2", "Returns resource file with wrong RevisionId {0}", file.RevisionId);

                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }

            }
        }

        public void GetResourceFileTest2()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                RepositoryResource resource = provider.GetResourceForTest2();

                //test 2
                try
                {
                    // This resource was deleted at its latest revision, so both the null and R-4
                    // requests return null, while R-2, before the deletion, still has a file.
                    var file = RepositoryHelper.GetFileForResource(resource, null);
                    FrameworkUnitTestAssertion.Assert(file == null, "RepositoryResource was deleted");
                    file = RepositoryHelper.GetFileForResource(resource, "R-4");
                    FrameworkUnitTestAssertion.Assert(file == null, "RepositoryResource was deleted");
                    file = RepositoryHelper.GetFileForResource(resource, "R-2");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-2", "Returns resource file with wrong RevisionId {0}", file.RevisionId);

                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }

            }
        }

        public void GetResourceFileTest3()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                RepositoryResource resource = provider.GetResourceForTest3();

                //test 3
                try
                {
                    // This history has a file up to R-3, a deletion covering, then
                    // files again at.
                    var file = RepositoryHelper.GetFileForResource(resource, null);
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-9", "Returns resource file with wrong RevisionId {0}", file.RevisionId);
                    file = RepositoryHelper.GetFileForResource(resource, "R-4");
                    FrameworkUnitTestAssertion.Assert(file == null, "RepositoryResource was deleted");
                    file = RepositoryHelper.GetFileForResource(resource, "R-5");
                    FrameworkUnitTestAssertion.Assert(file == null, "RepositoryResource was deleted");
                    file = RepositoryHelper.GetFileForResource(resource, "R-3");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-3", "Returns resource file with wrong RevisionId {0}", file.RevisionId);
                    // R-8 has no file of its own, so the nearest earlier revision, R-7, is
                    // returned.
                    file = RepositoryHelper.GetFileForResource(resource, "R-8");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-7", "Returns resource file with wrong RevisionId {0}", file.RevisionId);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetLastRevisionIdByDateTestExist()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                provider.Init();
                try
                {
                    // The cutoff is one day before R-3 was created, so the last revision at or
                    // before it is expected to be R-2.
                    DateTime date = provider.GetAllCheckins().First(ch => ch.RevisionId == "R-3").CreatedOnDate;
                    string revisionId = RepositoryHelper.GetLastRevisionIdByDate(provider.RepositoryFolderId, "module1", "Trunk", date.AddDays(-1));
                    FrameworkUnitTestAssertion.Assert(revisionId == "R-2", "Retuns wrong revisionId");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetLastRevisionIdByDateTestNotExist()
        {
            using (RepositoryTestResourcesProviderStub provider = new RepositoryTestResourcesProviderStub())
            {
                provider.Init();
                try
                {
                    // Ten days back is taken to predate every stub check-in, so no revision
                    // qualifies and null is expected.
                    string revisionId = RepositoryHelper.GetLastRevisionIdByDate(provider.RepositoryFolderId, "module1", "Trunk", DateTime.Now.AddDays(-10));
                    FrameworkUnitTestAssertion.Assert(revisionId == null, "Retuns wrong revisionId");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetResourceFileForLastRevision()
        {
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                // Files exist at, with R-5 as the last revision; the next four
                // tests probe the gaps around these.
                provider.InitResourceFiles("Resource1", "R-5", new string[] { "R-2", "R-4", "R-5" });
                try
                {
                    var resource = provider.GetAllResources()[0];
                    var file = RepositoryHelper.GetFileForResource(resource, null);
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-5", "Returns file with wrong revisionId {0}", file.RevisionId);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetResourceFileForNearestRevision()
        {
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitResourceFiles("Resource1", "R-5", new string[] { "R-2", "R-4", "R-5" });
                try
                {
                    var resource = provider.GetAllResources()[0];
                    // R-3 has no file, so selection falls back to the closest earlier one, R-2.
                    var file = RepositoryHelper.GetFileForResource(resource, "R-3");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-2", "Returns file with wrong revisionId {0}", file.RevisionId);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetResourceFileForNotExistRevision()
        {
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitResourceFiles("Resource1", "R-5", new string[] { "R-2", "R-4", "R-5" });
                try
                {
                    var resource = provider.GetAllResources()[0];
                    // R-1 is earlier than every file, so there is nothing to fall back to and null
                    // is expected.
                    var file = RepositoryHelper.GetFileForResource(resource, "R-1");
                    FrameworkUnitTestAssertion.Assert(file == null, " File with revison R-1 does not exist ");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }

        public void GetResourceFileForNextRevision()
        {
            using (RepositoryTestDataProviderStub provider = new RepositoryTestDataProviderStub())
            {
                provider.InitResourceFiles("Resource1", "R-5", new string[] { "R-2", "R-4", "R-5" });
                try
                {
                    var resource = provider.GetAllResources()[0];
                    // R-6 is past the last file, so the newest file, R-5, is returned.
                    var file = RepositoryHelper.GetFileForResource(resource, "R-6");
                    FrameworkUnitTestAssertion.Assert(file.RevisionId == "R-5", "Returns file with wrong revisionId {0}", file.RevisionId);
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Adds a report, updates it, deletes it, reverts the delete, then adds a flow; the report
        /// must be live again next to the flow.
        /// </summary>
        public void GetResourcesByIdAfterRevertDeleting()
        {
            string moduleName = "Test Module for RevertCheckin";
            // Unlike the other cases this provider is not disposed; the module is removed in
            // finally instead, so it must run even if a step throws.
            RepositoryResourcesProviderStubForTestActivity provider = new RepositoryResourcesProviderStubForTestActivity();
            var service = new BaseDesignerRepositoryService(provider.RepositoryFolderId);
            var userContext = new TorveNor.ServiceLayer.Utilities.SystemUserContext();
            try
            {
                // The real module name from CreateModule replaces the default, so cleanup removes
                // the module that was actually made.
                moduleName = provider.CreateModule();
                string tranName = service.StartCheckin(userContext, provider.GetTestSessionInfo(), moduleName, "Trunk", "Add report");
                service.UpdateModuleFile(userContext, tranName, null, provider.GetElementRegistrationTypeName(), provider.REPORT_TEST_ID, provider.GetReportName(), provider.GetObjectPath(), provider.GetObjectFileData(provider.REPORT_TEST_ID), null);
                service.Commit(userContext, tranName);
                // The first check-in name is kept and passed to the update as its prior
                // transaction.
                string addTranName = tranName;
                tranName = service.StartCheckin(userContext, provider.GetTestSessionInfo(), moduleName, "Trunk", "update report");
                service.UpdateModuleFile(userContext, tranName, addTranName, provider.GetElementRegistrationTypeName(), provider.REPORT_TEST_ID, provider.GetReportName(), provider.GetObjectPath(), provider.GetObjectFileData(provider.REPORT_TEST_ID), null);
                service.Commit(userContext, tranName);
                tranName = service.StartCheckin(userContext, provider.GetTestSessionInfo(), moduleName, "Trunk", "delete report");
                service.DeleteModuleFile(userContext, tranName, provider.GetElementRegistrationTypeName(), provider.REPORT_TEST_ID);
                service.Commit(userContext, tranName);

                // The revert targets the delete check-in, whose name is still in tranName at this
                // point.
                service.RevertCheckin(userContext, moduleName, "Trunk", tranName);

                tranName = service.StartCheckin(userContext, provider.GetTestSessionInfo(), moduleName, "Trunk", "add  flow");
                service.UpdateModuleFile(userContext, tranName, null, provider.GetElementRegistrationTypeName(), provider.FLOW_TEST_ID, provider.GetFlowName(), provider.GetObjectPath(), provider.GetObjectFileData(provider.FLOW_TEST_ID), null);
                service.Commit(userContext, tranName);

                // Resources are read at the flow check-in, the last commit, so the restored report
                // must be visible at that revision.
                RepositoryResource[] resources = RepositoryHelper.GetResourcesByRevisionId(provider.RepositoryFolderId, moduleName, "Trunk", tranName);
                FrameworkUnitTestAssertion.Assert(resources.Length == 2, "Module {0} has 2 resources", moduleName);
                // First throws if no match exists, and the catch turns that into a failure, so the
                // null check that follows is only a second guard.
                RepositoryResource resource = resources.First(res => res.Id == provider.REPORT_TEST_ID);
                FrameworkUnitTestAssertion.Assert(resource != null, "Module {0} has a report", moduleName);
                ModuleInfoFile file = RepositoryHelper.GetModuleInfoFile(resource, tranName);
                FrameworkUnitTestAssertion.Assert(file != null, "a report is not null");
                resource = resources.First(res => res.Id == provider.FLOW_TEST_ID);
                FrameworkUnitTestAssertion.Assert(resource != null, "Module {0} has a flow", moduleName);
                file = RepositoryHelper.GetModuleInfoFile(resource, tranName);
                FrameworkUnitTestAssertion.Assert(file != null, "a flow is not null");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways(ex.Message);
            }
            finally
            {
                provider.RemoveModule(moduleName);
            }
        }
    }
}

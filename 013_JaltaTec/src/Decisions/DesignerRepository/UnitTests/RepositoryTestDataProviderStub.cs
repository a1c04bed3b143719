/*
 * Builds simple repository fixtures on top of the base provider: bare modules, one module with
 * several branches, or one resource with a file and a checkin per given revision. The constructor
 * creates the root folder first, and GetAllResources hands back the resources recorded while
 * building.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.UnitTests
{
    class RepositoryTestDataProviderStub : RepositoryTestDataProviderBase
    {
        public RepositoryTestDataProviderStub() {
            CreateRootFolder();
        }
		
        public void InitModules(string[] moduleNames) {
            foreach (var moduleName in moduleNames) {
                CreateModule(moduleName, "");
            }
        }

        public void InitBranches(string moduleName, string[] branchNames) {
            // Each call creates one module, and every name in branchNames becomes a branch inside
            // it.
            var moduleId = CreateModule(moduleName, "");
            foreach (var branchName in branchNames) {
                CreateBranch(branchName, moduleId, "");
            }
        }

        public void InitResourceFiles(string resourceName, string lastRevisonId, string[] revisionIds) {           
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");
            var checkin = repositoryObjectsCreator.CreateCheckin(GetTestSessionInfo(), 
                "checkin R-1", "", trunkFolder, "R-1", false, "Completed", RepositoryState.Unknown);
            checkins.Add(checkin);
            // The resource starts at R-2, after the R-1 trunk checkin, and ends at lastRevisonId.
            var resource = CreateResource(userContext, resourceName, trunkFolder, "ResourceId2", 
                "Report", "R-2", lastRevisonId);
            foreach (var revisionId in revisionIds) {
                // For revisionIds {"R-2", "R-3"} and resourceName "Res", this adds two files named
                // "ResFile" at R-2 and R-3, plus the trunk checkins "checkin R-2" and "checkin
                // R-3".
                CreateResourceFile(userContext, resourceName + "File",resource.EntityId, revisionId);
                var repositoryCheckin = new RepositoryCheckin
                {
                    EntityName = $"checkin {revisionId}",
                    RevisionId = revisionId,
                    EntityFolderID = trunkFolder,
                    State = "Completed",
                    RepositoryState = RepositoryState.Unknown
                };
                repositoryCheckin.Store();
                checkins.Add(repositoryCheckin);
            }
        }

        internal RepositoryResource[] GetAllResources()
        {
            return resources.ToArray();
        }
    }
}

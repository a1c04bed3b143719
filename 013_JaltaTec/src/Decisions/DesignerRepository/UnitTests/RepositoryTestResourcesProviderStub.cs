using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.UnitTests {
    class RepositoryTestResourcesProviderStub : RepositoryTestDataProviderBase {

        List<RepositoryResourceDelete> deletes = new List<RepositoryResourceDelete>();

		public RepositoryTestResourcesProviderStub() {
            CreateRootFolder();
        }
		
		/// <summary>
		/// A module and trunk holding only the R-1 check-in and no resources.
		/// </summary>
		public void InitEmptyTrunk() {
            var moduleFolder = CreateModule("module1", "R-1");			
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");
			var checkin = repositoryObjectsCreator.CreateCheckin(GetTestSessionInfo(), "checkin R-1", "", trunkFolder, "R-1", false, "Completed", RepositoryState.Unknown);
	        checkins.Add(checkin);
        }
		
        /// <summary>
        /// Trunk holds four resources with files across and completed check-ins R-1 to
        /// R-5; a second branch holds a same-id resource and the R-6 check-in.
        /// </summary>
        public void Init() {
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");

            //create resources
            //add files R-2
            var resource1 = CreateResource(userContext, "Resource1", trunkFolder, "ResourceId1", "Folder", "R-2", "R-2");
            CreateResourceFile(userContext, "ResourceFile1", resource1.EntityId, "R-2");
            //add files 
            var resource2 = CreateResource(userContext, "Resource2", trunkFolder, "ResourceId2", "Report", "R-2", "R-3");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-2");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-3");
            //add files  r-4
            var resource3 = CreateResource(userContext, "Resource3", trunkFolder, "ResourceId3", "Flow", "R-4", "R-4");
            CreateResourceFile(userContext, "ResourceFile3", resource3.EntityId, "R-4");
            //add files 
            var resource4 = CreateResource(userContext, "Resource4", trunkFolder, "ResourceId4", "Rule", "R-3", "R-5");
            CreateResourceFile(userContext, "ResourceFile4", resource4.EntityId, "R-3");
            CreateResourceFile(userContext, "ResourceFile4", resource4.EntityId, "R-5");


            // i runs 1 to 5, so check-in dates go from five days ago to yesterday,
            // ordered by revision.
            for (int i = 1; i < 6; i++) {
                var checkin = new RepositoryCheckin {
                    EntityName = $"checkin R-{i}",
                    RevisionId = $"R-{i}",
                    CreatedOnDate = DateTime.Now.AddDays(i - 6),
                    EntityFolderID = trunkFolder,
					State="Completed",
                    RepositoryState = RepositoryState.Unknown
                };
                checkin.Store();
                // The date is set again after the first store and stored again so the chosen past
                // date stays on the record.
                checkin.CreatedOnDate = DateTime.Now.AddDays(i - 6);
                checkin.Store();
                checkins.Add(checkin);
            }

            // Branch created at R-6 that reuses the Resource1 name and ResourceId1 id, so two
            // resources share an id in different branches.
            var topLevelFolder = CreateBranch("branch", moduleFolder, "R-6");

            var resource5 = CreateResource(userContext, "Resource1", topLevelFolder, "ResourceId1", "Folder", "R-6", "R-6");
            CreateResourceFile(userContext, "ResourceFile1", resource5.EntityId, "R-6");

            var checkin6 = new RepositoryCheckin {
                EntityName = $"checkin R-{6}",
                RevisionId = $"R-{6}",
                CreatedOnDate = DateTime.Now,
                EntityFolderID = topLevelFolder,
                RepositoryState = RepositoryState.Unknown
            };
			checkin6.State="Completed";
            checkin6.Store();
            // Stored twice as for the trunk check-ins, so R-6 is dated now and is the newest.
            checkin6.CreatedOnDate = DateTime.Now;
            checkin6.Store();
            checkins.Add(checkin6);
        }

        /// <summary>
        /// Resource with files at and check-ins for both created through the creator.
        /// </summary>
        public RepositoryResource GetResourceForTest1() {
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");
            //add files  
            var resource2 = CreateResource(userContext, "Resource2", trunkFolder, "ResourceId2", "Report", "R-2", "R-3");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-2");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-3");

            var checkin = repositoryObjectsCreator.CreateCheckin(GetTestSessionInfo(), "checkin R-2", "", trunkFolder, "R-2", false, "Completed", RepositoryState.Unknown);
			checkins.Add(checkin);
            checkin = repositoryObjectsCreator.CreateCheckin(GetTestSessionInfo(), "checkin R-3", "", trunkFolder, "R-3", false, "Completed", RepositoryState.Unknown);            
	        checkins.Add(checkin);

            return resource2;
        }

        /// <summary>
        /// Resource flagged deleted with last revision R-4: files at, delete record at
        /// R-4, and check-ins in the not-completed repository state.
        /// </summary>
        public RepositoryResource GetResourceForTest2() {
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");
            //add files  and delete R-4
            var resource2 = CreateResource(userContext, "Resource2", trunkFolder, "ResourceId2", "Report", "R-2", "R-4", true);
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-2");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-3");
            CreateResourceDeleted(resource2.EntityId, "ResourceId2", "Report", "R-4");


            for (int i = 1; i <= 4; i++) {
                var checkin = new RepositoryCheckin {
                    EntityName = $"checkin R-{i}",
                    RevisionId = $"R-{i}",
                    EntityFolderID = trunkFolder,
                    RepositoryState = RepositoryState.Unknown,
					State="Completed"
                };
                checkin.Store();
                checkins.Add(checkin);
            }

            return resource2;
        }

        /// <summary>
        /// Resource deleted at R-4 and given files again at. Check-ins exist only for
        /// R-1 to R-4, R-7 and R-9; R-5, R-6 and R-8 have none.
        /// </summary>
        public RepositoryResource GetResourceForTest3() {
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");
            //add files 
            var resource2 = CreateResource(userContext, "Resource2", trunkFolder, "ResourceId2", "Report", "R-2", "R-9");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-2");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-3");
            CreateResourceDeleted(resource2.EntityId, "ResourceId2", "Report", "R-4");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-7");
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-9");


            for (int i = 1; i <= 4; i++) {
                var checkinI = new RepositoryCheckin {
                    EntityName = $"checkin R-{i}",
                    RevisionId = $"R-{i}",
                    EntityFolderID = trunkFolder,
                    RepositoryState = RepositoryState.Unknown,
					State="Completed"
                };
                checkinI.Store();
                checkins.Add(checkinI);
            }
            var checkin7 = new RepositoryCheckin {
                EntityName = "checkin R-7",
                RevisionId = "R-7",
                EntityFolderID = trunkFolder,
                RepositoryState = RepositoryState.Unknown,
				State="Completed"
            };
            checkin7.Store();
            checkins.Add(checkin7);
            var checkin9 = new RepositoryCheckin {
                EntityName = "checkin R-9",
                RevisionId = "R-9",
                EntityFolderID = trunkFolder,
                RepositoryState = RepositoryState.Unknown,
				State="Completed"
            };
            checkin9.Store();
            checkins.Add(checkin9);

            return resource2;
        }

        /// <summary>
        /// Resource2 is deleted at R-3, and the R-4 check-in holding Resource3 is left in state
        /// Started while are Completed.
        /// </summary>
        public void InitWithDeletedAndNotCompleted() {
            var userContext = new SystemUserContext();
            var moduleFolder = CreateModule("module1", "R-1");
            var trunkFolder = CreateBranch("Trunk", moduleFolder, "R-1");

            //create resources            
            var resource1 = CreateResource(userContext, "Resource1", trunkFolder, "ResourceId1", "Folder", "R-2", "R-2");
            CreateResourceFile(userContext, "ResourceFile1", resource1.EntityId, "R-2");
            //add file R-2, delete R-3
            var resource2 = CreateResource(userContext, "Resource2", trunkFolder, "ResourceId2", "Report", "R-2", "R-3", true);
            CreateResourceFile(userContext, "ResourceFile2", resource2.EntityId, "R-2");
            CreateResourceDeleted(resource2.EntityId, "ResourceId2", "Report", "R-3");

            //add files  r-4
            var resource3 = CreateResource(userContext, "Resource3", trunkFolder, "ResourceId3", "Flow", "R-4", "R-4");
            CreateResourceFile(userContext, "ResourceFile3", resource3.EntityId, "R-4");


            for (int i = 1; i <= 4; i++) {
                var checkin = new RepositoryCheckin {
                    EntityName = $"checkin R-{i}",
                    RevisionId = $"R-{i}",
                    CreatedOnDate = DateTime.Now.AddDays(i - 6),
                    EntityFolderID = trunkFolder,
                    RepositoryState = RepositoryState.Unknown
                };
				// Only R-4 is Started; the repository state stays Unknown for all four.
				checkin.State=checkin.RevisionId=="R-4"? "Started":"Completed"; 
                checkin.Store();
                // The stored date differs from the initial one: after the second store, dates run
                // from three days ago to today.
                checkin.CreatedOnDate = DateTime.Now.AddDays(i - 4);
                checkin.Store();
                checkins.Add(checkin);
            }
        }

        /// <summary>
        /// resourceFolderId is the folder of the deleted resource; the record is tracked for
        /// removal in Dispose.
        /// </summary>
        void CreateResourceDeleted(string resourceFolderId, string id, string typeName, string revisionId) {
            var resourceDeleted = new RepositoryResourceDelete {RevisionId = revisionId, Id = id, TypeName = typeName, EntityFolderID = resourceFolderId};
            resourceDeleted.Store();
            deletes.Add(resourceDeleted);
        }

        public RepositoryCheckin[] GetAllCheckins()
        {
            return checkins.ToArray();
        }

        /// <summary>
        /// Delete records and check-ins go first, then the base class removes resources, documents
        /// and folders.
        /// </summary>
        public override void Dispose() {
            var orm = new DynamicORM();
            foreach (var resourceDeleted in deletes)
                orm.Delete(resourceDeleted, true);
            foreach (var checkin in checkins)
                orm.Delete(checkin, true);
            base.Dispose();
        }
    }
}

/*
 * Base class for the extension data on a user-defined folder; it hooks into the owning entity's
 * save to set up folder states from the type's definition. The definition is looked up by this
 * class's full type name through DataStructureService. Before the save, OwningEntitySaving gives a
 * new folder with no state the name of its lowest-ordered expected state. After the save,
 * AfterSave creates FolderState records, and assignments where the definition asks for them. It
 * does this only while the folder has no states, or just one state that matches that first state.
 * AfterSave then removes the folder from the ORM cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.DataStructure
{
    //This is the class used to hold the expanded data on a folder
    [Writable]
    [Exportable]
    [DataContract]
    public abstract class AbstractDefinedFolderExtention : AbstractEntityExtensionData
    {
        public AbstractDefinedFolderExtention() { }

        public AbstractDefinedFolderExtention(string definitionID)
        {

        }


        /// <summary>
        /// Fixed at false for every defined folder extension.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        //overridden to set the intial state on a new folder.
        public override void OwningEntitySaving(AbstractEntity entity)
        {
            // The base handling runs before the state is set.
            base.OwningEntitySaving(entity); 
            // Only folders with an empty State are touched, so an existing state is never
            // overwritten.
            if (entity != null && entity is Folder && string.IsNullOrEmpty(entity.State))
            {
                FolderExtensionDataStructure dataStructure =
                    DataStructureService.GetDataStructureByName(this.GetType().FullName) as FolderExtensionDataStructure;
                if (dataStructure != null && dataStructure.GetExpectedFolderStates().IsNotEmpty())
                {
                    // Existing FolderState records in this folder, looked up by its primary key.
                    FolderState[] currentFolderStates = Folder.GetEntitiesInFolder<FolderState>(entity.GetPrimaryKeyValue());
                    // The lowest Order wins: for orders 2, 1 and 3, the state with order 1 is
                    // chosen. OrderBy is stable, so on a tie the state listed earlier wins.
                    ExpectedFolderState firstFolderState =
                        (dataStructure.GetExpectedFolderStates() ?? new ExpectedFolderState[0]).OrderBy(
                            efs => efs.Order).FirstOrDefault();
                    // The state name is set only when the folder has no state records yet.
                    if(currentFolderStates.IsEmpty())
                        entity.State = firstFolderState.StateName;
                }
            }
        }

        //overridden to set states and other configurations that will be standard on the folder after it has been saved.
        //These items can be edited by admins later and won't be overwritten.
        public override void AfterSave()
        {
            base.AfterSave();
            // Owners that are not folders skip everything, including the cache removal.
            Folder f = this.GetEntity() as Folder;
            if (f != null)
            {
                string folderID = f.FolderID;
                FolderExtensionDataStructure dataStructure = DataStructureService.GetDataStructureByName(this.GetType().FullName) as FolderExtensionDataStructure;
                if (dataStructure != null && dataStructure.GetExpectedFolderStates().IsNotEmpty())
                {
                    FolderState[] currentFolderStates = Folder.GetEntitiesInFolder<FolderState>(folderID);
                    ExpectedFolderState firstFolderState =
                        (dataStructure.GetExpectedFolderStates() ?? new ExpectedFolderState[0]).OrderBy(
                            efs => efs.Order).FirstOrDefault();

                    //Only update the states and assignments if this is a new folder
                    if (currentFolderStates.IsEmpty() || (currentFolderStates.Length ==1 && currentFolderStates.First().EntityName == firstFolderState.StateName))
                    {
                        List<FolderState> states = new List<FolderState>();
                        foreach (ExpectedFolderState efs in dataStructure.GetExpectedFolderStates())
                        {
                            FolderState state = null;
                            // The single existing record for the first state is reused and updated
                            // rather than duplicated; every other expected state gets a new
                            // record.
                            if (efs == firstFolderState && currentFolderStates.Length ==1 && currentFolderStates.First().EntityName == firstFolderState.StateName)
                            {
                                state = currentFolderStates.First();
                            }
                            else
                            {
                                state = new FolderState();
                            }
                            
                            // Name, order and color come from the definition and overwrite any
                            // values on a reused record.
                            state.EntityName = efs.StateName;
                            state.EntityFolderID = folderID;
                            state.Order = efs.Order;
                            state.Color = efs.Color;
                            states.Add(state);

                            //Create an assignment if required
                            if (efs.ShouldCreateAssignment && !efs.ClosedState)
                            {
                                Assignment ass = state.CreateAssignment();
                                ass.FolderState = state.EntityName;
                                // The assignment is stored at once, before the states are stored
                                // together after the loop.
                                ass.Store();

                                if (efs.GroupIds.IsNotEmpty())
                                {
                                    foreach (string groupId in efs.GroupIds)
                                    {
                                        if (!string.IsNullOrWhiteSpace(groupId))
                                        {
                                            // Groups are added by name and users by email address,
                                            // both under a system user context; blank IDs are
                                            // skipped.
                                            AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(), ass.AssignmentId, groupId, GroupIdentifierType.GroupName);
                                        }
                                    }
                                }

                                if (efs.AccountIds.IsNotEmpty())
                                {
                                    foreach (string accountId in efs.AccountIds)
                                    {
                                        if (!string.IsNullOrWhiteSpace(accountId))
                                        {
                                            AssignmentService.Instance.AddAssignmentForUser(new SystemUserContext(), ass.AssignmentId, accountId, UserIdentifierType.EmailAddress);
                                        }
                                    }
                                }
                            }
                        }

                        if (states != null && states.Count > 0)
                        {
                            // All states are stored in one call after the loop.
                            new ORM<FolderState>().Store(states.ToArray());
                        }

                        // Gives the folder its first state name if it is still empty after the
                        // save.
                        if (string.IsNullOrEmpty(this.GetEntity().State))
                        {
                            this.GetEntity().State = firstFolderState.StateName;
                        }
                    }
                }

                //Refresh the folder cache so it has the DataType definitions.
                DynamicORM.GetCache(typeof(Folder)).Remove(folderID);
            }
        }
    }
}

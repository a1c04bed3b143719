/*
 * Exposes the case editor's design-time operations on folder states and their steps, registered as
 * ICaseEditorService. Reads go through Folder.GetEntitiesInFolder and are mapped to DTOs. Writes
 * go through the base entity service or each step's own Store, and most of them then send a
 * FolderEntitiesChangedNotification to the affected folder. The GetContextTo methods register a
 * ReflectionContextProvider and return its context id. Their real work runs later in
 * AfterEditComplete, once the client finishes editing, and is skipped on cancel.
 * CreateStateActionDto is the editable object those providers present for naming a new flow.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ComponentModel;
using TorveNor.Design.EntityActions;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.DataStructure.CaseEditor
{
    /// <summary>
    /// The base service supplies the Save, SaveList and Delete calls used below for
    /// ExpectedFolderState entities.
    /// </summary>
    [AutoRegisterService("CaseEditorService", typeof(ICaseEditorService))]
    public class CaseEditorService : BaseEntityService<ExpectedFolderState>, ICaseEditorService
    { 
        public static ICaseEditorService Instance
        {
            get
            {
                // The lambda is handed to ServicesHolder as the factory for the instance, so
                // callers go through the holder rather than constructing the service.
                return ServicesHolder.GetService<ICaseEditorService>(() => new CaseEditorService()); 
            }
        }
        /// <summary>
        /// Returns every ExpectedFolderState stored in the folder as DTOs. The context argument
        /// plays no part in the lookup.
        /// </summary>
        public ExpectedFolderStateDto[] GetStatesByExtentionFolderId(AbstractUserContext context, string extensionFolderId)
        {
               var statesAsDto = ExpectedFolderStateDtoHelper.ToDtos(
                    TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<ExpectedFolderState>(extensionFolderId));
               var result = statesAsDto.ToArray();
               // Colors are applied to the materialized array, so the colored DTOs are the ones
               // returned.
               DesignerSettings.Instance.SetDefaultColors<ExpectedFolderStateDto>(result);
               return result;
        }

        public ExpectedFolderStateDto CreateOrUpdate(AbstractUserContext context, ExpectedFolderStateDto dto)
        {
            if (dto == null) { throw new ArgumentNullException("dto"); }
            
            // The incoming DTO is converted, saved, then mapped back, so the result reflects the
            // entity as it stands after Save.
            var state = dto.ToEntity();

            this.Save(context, state);

            return ExpectedFolderStateDtoHelper.ToDto(state);
        }

        public void DeleteState(AbstractUserContext context, string extensionFolderId, string stateId)
        {
            // Empty strings are rejected the same way as null, both with ArgumentNullException.
            if(String.IsNullOrEmpty(stateId)){throw new ArgumentNullException("stateId");}
            if(String.IsNullOrEmpty(extensionFolderId)){throw new ArgumentNullException("extensionFolderId");}

            this.Delete(context, stateId);
            // The event is sent only after Delete returns. If Delete throws, no client is
            // notified.
            ClientEventsService.SendEvent(extensionFolderId, new FolderEntitiesChangedNotification {FolderId = extensionFolderId, DeletedEntityIDs = new string[]{stateId}}); 
        }

        /// <summary>
        /// A state is returned when one of its steps has an id in ids, or its own id is in ids.
        /// Example: ids {"s1","x"} keeps state "s1" by its own id, and keeps state "s2" if it has a
        /// step "x". An empty ids array returns nothing.
        /// </summary>
        public ExpectedFolderStateDto[] GetChangedStates(AbstractUserContext context, string extensionFolderId, string[] ids)
        {
            var states = GetStatesByExtentionFolderId(context, extensionFolderId);
            return states.Where(state =>
                {
                    var byStepId = state.Steps.Any(step => ids.Contains(step.Id));
                    var byFolders = ids.Any(id => ids.Contains(state.Id));

                    return byStepId || byFolders;
                }
            ) .ToArray();
        }

        public ExpectedFolderStateDto[] SaveStates(AbstractUserContext context, ExpectedFolderStateDto[] states)
        {
            // Converted once and kept in entities so the same objects are saved and then mapped
            // back for the result.
            var entities = ExpectedFolderStateDtoHelper.ToEntities(states).ToArray();  
            this.SaveList(context, entities);                 
               
            var ids = states.Select(state => state.Id).ToArray();
            
            // An empty batch saves nothing and sends no event. Otherwise a single notification
            // goes to the first state's folder and lists the ids of all states in the batch.
            if (states.Length > 0)
            ClientEventsService.SendEvent(states[0]?.EntityFolderID,
                new FolderEntitiesChangedNotification
                {
                     FolderId = states[0]?.EntityFolderID,
                     UpdatedEntityIDs = ids
                });
            
            // Built from the saved entities, not from the input DTOs.
            return ExpectedFolderStateDtoHelper.ToDtos(entities).ToArray();
        }

        public StateStepDto[] UpdateSteps(AbstractUserContext context, StateStepDto[] steps)
        {
            // An empty array is rejected as well, since steps[0] supplies the folder for the
            // notification below.
            if (steps == null || 
                steps.Length == 0)
            {
                throw new ArgumentNullException("steps");
            }

            // Every step is stored before any event is sent.
            foreach (var step in steps)
            {
                step.Store();
            }
                      
            // One notification for the whole batch, addressed to the first step's folder and
            // listing every step id.
            ClientEventsService.SendEvent(steps[0].EntityFolderID,
                new FolderEntitiesChangedNotification
                {
                    FolderId = steps[0].EntityFolderID,
                    UpdatedEntityIDs = steps.Select(step => step.Id).ToArray()
                });
            
            return steps;
        }

        public StateStepDto UpdateStep(AbstractUserContext context, StateStepDto step)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }
            // The id is required because it is the only entry in the notification's
            // UpdatedEntityIDs.
            if (step.Id == null)
            {
                throw new ArgumentNullException("Id");
            }

            step.Store();
            
            ClientEventsService.SendEvent(step.EntityFolderID,
                new FolderEntitiesChangedNotification 
                { 
                    FolderId = step.EntityFolderID,
                    UpdatedEntityIDs = new string[]{step.Id}
                });
            return step;
        }

        public void DeleteStep(AbstractUserContext userContext, string stepId)
        {
            // Deletes the step's stored configuration by id. Unlike DeleteState, it sends no
            // folder notification.
            ConfigurationStorageService.Instance.Delete(userContext, stepId);
        }


        public SharedFlowDto[] GetAllSharedFlows(AbstractUserContext userContext)
        {
            // Matches element registrations whose behavior_type equals either shared flow type's
            // full name, joined by OR, and wraps each in a SharedFlowDto.
            return elRegOrm.Fetch(new WhereCondition[]
            {
                new OrWhereSet(
                    new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(SharedFolderUserActionFlow).FullName),
                    new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(SharedFolderStateTransitionFlow).FullName))

            }).Select(f => new SharedFlowDto(f)).ToArray();
        }

        public ElementRegistrationDto[] GetOtherItems(AbstractUserContext userContext, string folderId)
        {

            // Flow behavior types that are excluded from the "other items" list.
            var stateFlowTypes = new string[] {
                typeof(EntityActionFlowBehavior).FullName,
                typeof(FlowExecutionExtensionActionsFlowBehavior).FullName,
                typeof(SharedFolderUserActionFlow).FullName,
                typeof(SharedFolderStateTransitionFlow).FullName,
                typeof(FolderBehaviorTransitionFlowBehavior).FullName,
                typeof(EntityGroupActionFlowBehavior).FullName
            };

            // A registration is kept if it is not a flow, or if it is a flow whose BehaviorType is
            // not in stateFlowTypes.
            var registrations = TorveNor.ServiceLayer.Services.Folder.Folder
                .GetEntitiesInFolder<ElementRegistration>(folderId)
                .Where(er => !er.ElementAttribute.Contains(ElementType.Flow) || !stateFlowTypes.Contains(er.BehaviorType))
                .Select(f => StateStepDtoHelper.ToElementRegistrationDto(f));


            // Items from FolderStateHelper.GetStepWithNotExistedStates for this folder, each
            // wrapped as an ElementRegistrationDto.
            var fi = FolderStateHelper.GetStepWithNotExistedStates(folderId)
                .Select(item => new ElementRegistrationDto(item))
                .ToArray();
            

            // Filtered registrations come first, followed by those items.
            return registrations.Concat(fi).ToArray();
        }

        public string GetContextToRegisterSharedFlow(AbstractUserContext userContext, string folderId, string stateName, string flowId)
        {
            if (String.IsNullOrEmpty(folderId)) { throw new ArgumentNullException("folderId"); }
            if (String.IsNullOrEmpty(flowId)) { throw new ArgumentNullException("flowId"); }
            if (String.IsNullOrEmpty(stateName)) { throw new ArgumentNullException("stateName"); }
            // The flow must exist in configuration storage before a registration context is built
            // for it.
            if (ConfigurationStorageService.GetInternal(userContext, flowId) == null)
            {
                throw new ElementRegistrationNotFoundException(flowId, "specified element registration was not found");
            }
            // A fresh GUID per call. Any provider already registered under that id is removed
            // before the new one is registered.
            string contextId = Guid.NewGuid().ToString();
            if (ContextProviderRegistration.IsRegistered(contextId))
            {
                ContextProviderRegistration.UnregisterProvider(contextId); 
            }
            ReflectionContextProvider prov = null;

            // The provider edits the object returned by RegisterSharedFlowByBehavior for this
            // flow, folder and the single state name.
            prov = new ReflectionContextProvider(SharedFlowUtils.RegisterSharedFlowByBehavior(flowId, folderId, new string[] { stateName }));

            // Runs when the client finishes editing. On cancel nothing is stored.
            prov.AfterEditComplete += (IContextProvider sender, ContextProviderEditCompleteEventArgs args) =>
            {
                if (sender.CompletedType == EditCompleteType.Canceled)
                {
                    return;
                }

                ReflectionContextProvider rec = (sender as ReflectionContextProvider);
                if (rec != null)
                {
                    // Only an AbstractRegisterSharedFlow target is persisted. Any other target
                    // type is silently ignored.
                    AbstractRegisterSharedFlow reg = rec.Target as AbstractRegisterSharedFlow;
                    if (reg != null)
                    {
                        reg.Store();
                    }
                }
            };
            // The caller receives whatever RegisterContext returns for this id and provider.
            return ContextProviderRegistration.RegisterContext(contextId, prov);
        }

        public string GetContextToCreateUserAction(AbstractUserContext userContext, string folderId, string stateName)
        {
            if (String.IsNullOrEmpty(folderId)) { throw new ArgumentNullException("folderId"); }
            if (String.IsNullOrEmpty(stateName)) { throw new ArgumentNullException("stateName"); }

            // The folder is fetched now and captured by the handler. Its behavior is inspected
            // only when editing completes.
            var folder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>().Fetch(folderId);

            ReflectionContextProvider prov = new ReflectionContextProvider(new CreateStateActionDto());
            prov.AfterEditComplete += (IContextProvider sender, ContextProviderEditCompleteEventArgs args) =>
            {
                if (sender.CompletedType == EditCompleteType.Canceled)
                {
                    return;
                }
                
                ReflectionContextProvider rec = (sender as ReflectionContextProvider);
                if (rec != null)
                {
                    CreateStateActionDto createStateActionDto = rec.Target as CreateStateActionDto;
                    var fullStepName = "";
                    // The folder behavior decides which service creates the flow. Each call
                    // returns the full step name used by every call after it.
                    if (folder.GetFolderBehavior() is FlowExecutionExtensionActionsFolderBehavior)
                    {
                        fullStepName = FlowExecutionExtensionActionsFolderService.Instance.CreateFlowExecutionExtentionActionFlow(userContext, folderId, null, createStateActionDto.Name);
                    }
                    else if (folder.GetFolderBehavior() is EntityActionsFolderBehavior)
                    {
                        fullStepName = EntityActionsFolderService.Instance.CreateEntityActionFlow(userContext, folderId, createStateActionDto.Name, null);
                    }
                    // Records the originating state as a valid state of the new flow.
                    FlowExtensionData.SaveDefinedValidStates(userContext, fullStepName, stateName);
                    StateStepDtoHelper.ToStateStepDto(ConfigurationStorageService.GetInternal(userContext, fullStepName), stateName);
                    
                    // Every state in the folder is reported as updated so clients reload the
                    // folder's states.
                    SendNotificationToAllStates(userContext, folderId);
                  
                    // Opens the flow designer on the newly created flow for the current session.
                    TorveNor.ServiceLayer.Services.ClientEvents.NavigateCurrentSession.OpenFlowDesigner(fullStepName, null);
                }
            };
            return ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), prov);
        }

        public string GetContextToCreateTransitionFlow(AbstractUserContext userContext, string folderId, string stateName)
        {
            if (String.IsNullOrEmpty(folderId)) { throw new ArgumentNullException("folderId"); }
            if (String.IsNullOrEmpty(stateName)) { throw new ArgumentNullException("stateName"); }

            ReflectionContextProvider prov = new ReflectionContextProvider(new CreateStateActionDto());
            prov.AfterEditComplete += (IContextProvider sender, ContextProviderEditCompleteEventArgs args) =>
            {
                if (sender.CompletedType == EditCompleteType.Canceled)
                {
                    return;
                }

                ReflectionContextProvider rec = (sender as ReflectionContextProvider);
                if (rec != null)
                {
                    CreateStateActionDto createStateActionDto = rec.Target as CreateStateActionDto;
                    // The user context is read from UserContextHolder at completion time. The
                    // calls after this one use the userContext captured when the context was
                    // requested.
                    var fullStepName = EntityActionsFolderService.Instance.CreateFolderStateTransitionFlow(
                        UserContextHolder.GetCurrent(),
                        folderId,
                        createStateActionDto.Name,
                        null,
                        false
                        );
                    
                    FlowExtensionData.SaveDefinedValidStates(userContext, fullStepName, stateName);
                    StateStepDtoHelper.ToStateStepDto(ConfigurationStorageService.GetInternal(userContext, fullStepName), stateName);
                    
                    SendNotificationToAllStates(userContext, folderId);
                    
                    TorveNor.ServiceLayer.Services.ClientEvents.NavigateCurrentSession.OpenFlowDesigner(fullStepName, null);
                }
            };
            return ContextProviderRegistration.RegisterContext(Guid.NewGuid().ToString(), prov);
        }


        /// <summary>
        /// Sends one notification that lists every state in the folder as updated, regardless of
        /// which state changed.
        /// </summary>
        private void SendNotificationToAllStates(AbstractUserContext userContext, string folderId)
        {
            var ids = GetStatesByExtentionFolderId(userContext, folderId)
                    .Select(state => state.Id)
                    .ToArray();
            
            ClientEventsService.SendEvent(folderId, new FolderEntitiesChangedNotification {FolderId = folderId, UpdatedEntityIDs = ids});
        }
        
        /// <summary>
        /// One ORM per service instance, used by GetAllSharedFlows.
        /// </summary>
        ORM<ElementRegistration> elRegOrm = new ORM<ElementRegistration>();
    }
    

    /// <summary>
    /// Serializable form shown by the create-flow providers. Its Name becomes the new flow's name.
    /// </summary>
    [DataContract]
    public class CreateStateActionDto : INotifyPropertyChanged
    {
        protected string name;

        /// <summary>
        /// Name is the only data member and is marked required, with the given message.
        /// </summary>
        [DataMember]
        [RequiredProperty("Name is required")]
        [PropertyClassification(1, "Name", new string[] { "Create New" })]
        public string Name { 
            get { return name; } 
            set { 
                name = value;     
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("Name"); 
            }
        }

        /// <summary>
        /// Without an explicit argument, CallerMemberName fills in the calling member's name. Name
        /// passes "Name" itself.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes raising safe when no handler is attached.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

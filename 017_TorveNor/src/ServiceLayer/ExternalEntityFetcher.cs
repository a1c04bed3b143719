/*
 * Supplies the flow pieces that act on external platform entities: steps that fetch all, store or
 * delete entities of a step's entity type through a fetcher; flow behaviors for fetch, fetch-all,
 * search, get-id, delete and save flows; base entity classes; and a waitable request record.
 * Behaviors that need an entity type find it through SearchEntityFlowBehavior.GetTypeName, which
 * reads the flow's folder. With that type they either repair the flow's end step output or declare
 * the flow's inputs. The entity base classes run registered before/after save and delete flows and
 * build Edit and Delete actions from a matching DefinedExternalEntity record. AsyncRequest lets
 * one thread wait with a timeout while another thread ends that wait early through StopWait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.EntityActions;
using TorveNor;
using System.Collections.Concurrent;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Flow step with no inputs and one "Done" outcome that returns every entity of the step's
	/// entity type under "Entities".
	/// </summary>
	[Writable]
	public class GetAllExternalEntityStep : BaseExternalStep, IDataConsumer
	{
        public GetAllExternalEntityStep(Type type):base(type)
        {

        }
        public GetAllExternalEntityStep(){}

        /// <summary>
        /// Built fresh on each read, so the declared output type follows whatever GetEntityType()
        /// returns when the designer asks.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios 
        {
            get 
            {
                return new OutcomeScenarioData[1]
                {
                    new OutcomeScenarioData("Done", new DataDescription[]{
                        new DataDescription(GetEntityType(), "Entities", true)
                    })
                };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // The output key "Entities" must match the name declared in OutcomeScenarios, or
            // mappings to the outcome find nothing; FetchAll is called with false as its second
            // argument.
            return new ResultData("Done", new KeyValuePair<string, object>("Entities", GetFetcher().FetchAll(GetEntityType(), false)));
        }

        /// <summary>
        /// An empty array: the step declares no inputs.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{};
            }
        }
    }

    /// <summary>
    /// Flow step that takes one "Entity" input and passes it to the fetcher's Store for the step's
    /// entity type, then ends with "Done".
    /// </summary>
    [Writable]
    public class SaveExternalEntityStep : BaseExternalStep, IDataConsumer
    {
        public SaveExternalEntityStep(Type type) : base(type)
        {

        }
        public SaveExternalEntityStep() { }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[1]
                {
                    new OutcomeScenarioData("Done")
                };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // The "Entity" key must match the name declared in InputData; the as cast yields null
            // when the value is not an IExternalPlatformEntity, and that null goes to Store
            // unchanged.
            GetFetcher().Store(GetEntityType(), data["Entity"] as IExternalPlatformEntity);
            return new ResultData("Done");
        }

        public DataDescription[] InputData
        {
            get
            {
		return new DataDescription[]{new DataDescription(GetEntityType(), "Entity")};
            }
        }
    }

    /// <summary>
    /// Flow step with the same shape as SaveExternalEntityStep that calls the fetcher's Delete
    /// instead of Store.
    /// </summary>
    [Writable]
    public class DeleteExternalEntityStep : BaseExternalStep, IDataConsumer
    {
        public DeleteExternalEntityStep(Type type) : base(type)
        {

        }
        public DeleteExternalEntityStep() { }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[1]
                {
                    new OutcomeScenarioData("Done")
                };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // Same key rule and null behavior as the save step: a value that is not an
            // IExternalPlatformEntity reaches Delete as null.
            GetFetcher().Delete(GetEntityType(), data["Entity"] as IExternalPlatformEntity);
            return new ResultData("Done");
        }

        public DataDescription[] InputData
        {
            get
            {
		return new DataDescription[]{new DataDescription(GetEntityType(), "Entity")};
            }
        }
    }

	/// <summary>
	/// Behavior for flows that return one entity looked up by id: the flow input is replaced by a
	/// single string "id", and validation makes the end step output one non-array "Entity" of the
	/// folder's type.
	/// </summary>
	public class FetchEntityFlowBehavior : DefaultFlowBehavior
	{
		public override void OnBehaviorAssigned(Flow f)
		{	
		}

		public override bool IncludeInRecentResults
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Reports no issues; it repairs the flow in place, and only when the folder yields a type
		/// name. If there is no EndStep, one named "Done" is added at (400, 400) and the list is
		/// read again so steps[0] exists. Only the first end step is touched, and its definitions
		/// are replaced only when null or when their count is not 1. An existing single definition
		/// with another name or type is kept as it is.
		/// </summary>
		public override ValidationIssue[] RunFlowValidation(Flow flow)
		{
			string typeName = SearchEntityFlowBehavior.GetTypeName(flow);
			if(typeName != null)
			{

			    FlowStep[] steps = flow.GetStepsOfType(typeof(EndStep));
			    if (steps.Length == 0)
			    {
				EndStep step = new EndStep("Done");
				flow.AddStep(new FlowStep(step) { X = 400, Y = 400 });
				steps = flow.GetStepsOfType(typeof(EndStep));
			    }

			    // Example: an end step with two output definitions has a count of 2, so both are
			    // dropped and replaced by the one "Entity" definition.
			    if ((steps[0].WrappedStep as EndStep).InputDataDefinitions == null
				|| (steps[0].WrappedStep as EndStep).InputDataDefinitions.Length != 1)
			    {
				(steps[0].WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[]
				{
				    new TorveNor.Design.Flow.EndStepDataDescription()
				    {
					Name = "Entity",
					Type = new Design.Flow.Mapping.DecisionsDefinedType() { DefinitionId = typeName },
					IsArray = false
				    }
				};
			    }
			}
			return new ValidationIssue[]{};
		}

		public override string Name
		{
			get
			{
				return "External Entity Fetch Flow";
			}
		}

		public override bool IsUserSettable
		{
			get { return false; }
		}

		public override bool ShowFlowInputData(Flow f)
		{
			return false;
		}

		/// <summary>
		/// The declared inputData is ignored; every flow with this behavior takes exactly one
		/// string input named "id".
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
            return new DataDescription[]{new DataDescription(typeof(string), "id")};
		}
	}

    /// <summary>
    /// Fetch-all counterpart of FetchEntityFlowBehavior: the end step output "Entity" is an array.
    /// It does not override ProcessInputDeclaration, so inputs are left to DefaultFlowBehavior.
    /// </summary>
    public class FetchAllEntityFlowBehavior : DefaultFlowBehavior
    {
        public override void OnBehaviorAssigned(Flow f)
        {
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Same repair as the single fetch behavior, including adding a "Done" end step when none
        /// exists; the only difference is IsArray = true on the output.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            string typeName = SearchEntityFlowBehavior.GetTypeName(flow);
            if (typeName != null)
            {

                FlowStep[] steps = flow.GetStepsOfType(typeof(EndStep));
                if (steps.Length == 0)
                {
                    EndStep step = new EndStep("Done");
                    flow.AddStep(new FlowStep(step) { X = 400, Y = 400 });
                    steps = flow.GetStepsOfType(typeof(EndStep));
                }

                if ((steps[0].WrappedStep as EndStep).InputDataDefinitions == null
                  || (steps[0].WrappedStep as EndStep).InputDataDefinitions.Length != 1)
                {
                    (steps[0].WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[]
                    {
                        new TorveNor.Design.Flow.EndStepDataDescription()
                        {
                            Name = "Entity",
                            Type = new Design.Flow.Mapping.DecisionsDefinedType() { DefinitionId = typeName },
                            IsArray = true
                        }
                    };
                }
            }
            return new ValidationIssue[] { };
        }

        public override string Name
        {
            get
            {
                return "External Entity Fetch All Flow";
            }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }
    }

    /// <summary>
    /// Behavior for search flows: one string input "searchText" and an end step output "Entities"
    /// that is an array of the folder's type. GetTypeName, used by the other behaviors in this
    /// file, also lives here.
    /// </summary>
    public class SearchEntityFlowBehavior : DefaultFlowBehavior
    {
        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the flow's FolderId is null or empty, when no folder is found, when
        /// the folder's ExtensionData is not an EntityActionsFolderExtention, or when that
        /// extension's TypeName is empty. Otherwise it returns TypeName. Each call loads the folder
        /// again with a new SystemUserContext.
        /// </summary>
        public static string GetTypeName(Flow flow)
        {
            if (!String.IsNullOrEmpty(flow.FolderId))
            {
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
                if (folder != null && folder.ExtensionData != null && folder.ExtensionData is EntityActionsFolderExtention)
                {
                    EntityActionsFolderExtention extension = folder.ExtensionData as EntityActionsFolderExtention;
                    if (!String.IsNullOrEmpty(extension.TypeName))
                    {
			return extension.TypeName;			
                    }
                }
            }
	    return null;
        }

        public override void OnBehaviorAssigned(Flow f)
        {
        }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            // GetTypeName is called here and again for DefinitionId below, so the folder is loaded
            // twice when a repair happens.
            if (GetTypeName(flow) != null)
	    {
		FlowStep[] steps = flow.GetStepsOfType(typeof(EndStep));
		if (steps.Length == 0)
		{
		    EndStep step = new EndStep("Done");
		    flow.AddStep(new FlowStep(step) { X = 400, Y = 400 });
		    steps = flow.GetStepsOfType(typeof(EndStep));
		}

		// Definitions are left alone when exactly one already exists, whatever its name, so a
		// renamed output survives validation.
		if ((steps[0].WrappedStep as EndStep).InputDataDefinitions == null 
		    || (steps[0].WrappedStep as EndStep).InputDataDefinitions.Length != 1)
		{
		    (steps[0].WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] 
		    {
		    	new TorveNor.Design.Flow.EndStepDataDescription()
		    	{
		    	    Name = "Entities",
		    	    Type = new Design.Flow.Mapping.DecisionsDefinedType() { DefinitionId = SearchEntityFlowBehavior.GetTypeName(flow) },
		    	    IsArray = true
		    	}
		    };
		}
	    }
            return new ValidationIssue[]{};
        }

        public override string Name
        {
            get
            {
                return "External Entity Search Flow";
            }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            // The declared inputData is ignored; search flows always take one string named
            // "searchText".
            return new DataDescription[] { new DataDescription(typeof(string), "searchText") };
        }
    }

    /// <summary>
    /// Behavior for flows that turn an entity into its id: the input is "entity" of the folder's
    /// type, and validation makes the end step output a single "Id" built with QuameVex over
    /// string.
    /// </summary>
    public class GetIDForExternalEntity : DefaultFlowBehavior
    {
        public override void OnBehaviorAssigned(Flow f)
        {
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "External Entity GetId Flow";
            }
        }

        /// <summary>
        /// Same add-end-step-then-replace logic as the other behaviors; the output type here is
        /// fixed and does not depend on the folder, though the folder must still yield a type name
        /// for any repair to happen.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
	    if (SearchEntityFlowBehavior.GetTypeName(flow) != null)
	    {
		FlowStep[] steps = flow.GetStepsOfType(typeof(EndStep));
		if (steps.Length == 0)
		{
		    EndStep step = new EndStep("Done");
		    flow.AddStep(new FlowStep(step) { X = 400, Y = 400 });
		    steps = flow.GetStepsOfType(typeof(EndStep));
		}

		if ((steps[0].WrappedStep as EndStep).InputDataDefinitions == null
		    || (steps[0].WrappedStep as EndStep).InputDataDefinitions.Length != 1)
		{
		    (steps[0].WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[]
		    {
		    	new TorveNor.Design.Flow.EndStepDataDescription()
		    	{
		    	    Name = "Id",
		    	    Type = new Design.Flow.Mapping.QuameVex(typeof(string)),
		    	    IsArray = false
		    	}
		    };
		}
	    }
            return new ValidationIssue[]{};
        }


        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        /// <summary>
        /// Without a type name the flow gets no inputs at all; the declared inputData is never
        /// kept.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            string typeName = SearchEntityFlowBehavior.GetTypeName(flow);
            if (typeName != null)
            {
                return new DataDescription[] { new DataDescription(new Design.Flow.Mapping.DecisionsDefinedType(){ DefinitionId = typeName }, "entity") };
            }
            return new DataDescription[]{};
        }
    }

    /// <summary>
    /// Behavior for delete flows: it only declares the "entity" input of the folder's type. It does
    /// not override RunFlowValidation, so end steps are left to DefaultFlowBehavior.
    /// </summary>
    public class DeleteEntityFlowBehavior : DefaultFlowBehavior
    {
        public override void OnBehaviorAssigned(Flow f)
        {
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "External Entity Delete Flow";
            }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        /// <summary>
        /// Returns an empty array when the folder gives no type name, as GetIDForExternalEntity
        /// does.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            string typeName = SearchEntityFlowBehavior.GetTypeName(flow);
            if (typeName != null)
            {
                return new DataDescription[] { new DataDescription(new Design.Flow.Mapping.DecisionsDefinedType(){ DefinitionId = typeName }, "entity") };
            }
            return new DataDescription[]{};
        }
    }

    /// <summary>
    /// Behavior for save flows, built like DeleteEntityFlowBehavior: one "entity" input of the
    /// folder's type and no end step repair.
    /// </summary>
    public class SaveEntityFlowBehavior : DefaultFlowBehavior
    {
        public override void OnBehaviorAssigned(Flow f)
        {
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "External Entity Save Flow";
            }
        }
        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            string typeName = SearchEntityFlowBehavior.GetTypeName(flow);
            if (typeName != null)
            {
                return new DataDescription[] { new DataDescription(new Design.Flow.Mapping.DecisionsDefinedType(){ DefinitionId = typeName }, "entity") };
            }
            return new DataDescription[]{};
        }
    }

    /// <summary>
    /// Entity base whose Edit and Delete actions depend on a DefinedExternalEntity record and on
    /// what its fetcher reports it can do.
    /// </summary>
    public abstract class BaseDefinedExternalPlatformEntity : BaseExternalPlatformEntity
    {
	/// <summary>
	/// Scans the cached DefinedExternalEntity records for one whose DataTypeFullName equals this
	/// runtime type's full name and takes the first match, or null when none exists. The scan runs
	/// on every GetEntityActions call.
	/// </summary>
	private Design.DataStructure.DefinedExternalEntity GetEntity()
        {
            return TorveNor.Data.ORMapper.EntityCache<Design.DataStructure.DefinedExternalEntity>
		.GetCache().FindAll(o => o.DataTypeFullName == this.GetType().FullName).FirstOrDefault();
        }

	/// <summary>
	/// Fetcher lookup is keyed by the runtime type; the as cast gives null when the registered
	/// object is not a BaseExternalPlatformEntityFetcher.
	/// </summary>
	private BaseExternalPlatformEntityFetcher GetFetcher()
	{
	    return PlatformEntityFetcher.Instance.GetObject(this.GetType()) as BaseExternalPlatformEntityFetcher;
	}

        /// <summary>
        /// Returns an empty array when the record or the fetcher is missing. Edit needs both
        /// ShowEditAction and CanStore, and Delete needs both ShowDeleteAction and CanDelete, so
        /// zero, one or two actions come back. The userContext and types arguments are not read.
        /// </summary>
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            TorveNor.Design.DataStructure.DefinedExternalEntity entity = GetEntity();
	    BaseExternalPlatformEntityFetcher fetcher = GetFetcher();
            List<TorveNor.ServiceLayer.Actions.BaseActionType> actions = new List<TorveNor.ServiceLayer.Actions.BaseActionType>();
            if (entity != null && fetcher != null)
            {
                if (entity.ShowEditAction && fetcher.CanStore(GetType()))
                {
                    // The lambda captures fetcher and this, so Store runs later, when the edit is
                    // confirmed with "SAVE", and writes this same instance.
                    actions.Add(new EditObjectAction(this.GetType(), "Edit", null, "Edit", this, () => { fetcher.Store(this.GetType(), this); })
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null
                    });
                }
                if (entity.ShowDeleteAction && fetcher.CanDelete(GetType()))
                {
                    // The confirm title is built from the runtime type name, e.g. a type named
                    // Customer gives "Delete Customer". Delete runs only when the user confirms.
                    actions.Add(new ConfirmAction("Delete", null, "Delete " + this.GetType().Name, "Are you sure?", () => { fetcher.Delete(GetType(), this); }));
                }
            }

            return actions.ToArray();    
        }
    }

    /// <summary>
    /// Default entity behavior: a short name taken from the type name, an empty description, no
    /// validation issues, and hooks that run flows registered for this entity type.
    /// </summary>
    public abstract class BaseExternalPlatformEntity : IExternalPlatformEntity
    {
        public virtual string GetEntityShortName()
        {
            // Built from the runtime type's Name, so subclasses get a name without overriding
            // this.
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }

        public virtual string GetEntityDescription()
        {
            return "";
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[] { };
        }

	public abstract TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types);

	// Before and After functions
	private static Log log = new Log("External Entities");
        // Run the EntityBeforeSaveFlowBehavior
        public virtual void BeforeSave()
        {
            // Looks up EntityBeforeSaveFlowBehavior registrations for the runtime type. Each flow
            // is loaded by its registration id and given state data filled from this entity. It is
            // started with a new FlowStateData built from that data, but only when
            // IsEnabledAllRules passes. Flows run in the order the registrations are returned.
            List<ElementRegistration> entityBeforeSaveFlowBehaviors = ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(EntityBeforeSaveFlowBehavior), false);
            foreach (ElementRegistration reg in entityBeforeSaveFlowBehaviors)
            {
                try
                {
                    TorveNor.Design.Flow.Flow flow = TorveNor.Design.Flow.FlowEngine.LoadFlowByID(reg.ComponentRegistrationId, false, true, false);
                    FlowStateData data = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(this.GetType(), data, null, this);
                    if (flow.IsEnabledAllRules(data))
                    {
                        FlowEngine.Start(flow, new FlowStateData(data));
                    }
                }
                catch (Exception e)
                {
                    // Any failure, whether in loading, data building, rule checks or the flow
                    // itself, is wrapped with the registration's name and the original message,
                    // and the original is kept as the inner exception. Throwing leaves the loop,
                    // so later flows do not run and the exception reaches the caller.
                    throw new BusinessRuleException(String.Format("{0} has thrown the exception, Please check the log for more detail : {1}", reg.Name, e.Message), e);
                }
            }
        }

        // Run the EntityAfterSaveFlowBehavior
        public virtual void AfterSave()
        {
            // Same load, filter, start and wrap pattern as BeforeSave, for
            // EntityAfterSaveFlowBehavior registrations; the first failure stops the remaining
            // flows.
            List<ElementRegistration> entityAfterSaveFlowBehaviors = ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(EntityAfterSaveFlowBehavior), false);
            foreach (ElementRegistration reg in entityAfterSaveFlowBehaviors)
            {
                try
                {
                    TorveNor.Design.Flow.Flow flow = TorveNor.Design.Flow.FlowEngine.LoadFlowByID(reg.ComponentRegistrationId, false, true, false);
                    FlowStateData data = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(this.GetType(), data, null, this);
                    if (flow.IsEnabledAllRules(data))
                    {
                        FlowEngine.Start(flow, new FlowStateData(data));
                    }
                }
                catch (Exception e)
                {
                    throw new BusinessRuleException(String.Format("{0} has thrown the exception, Please check the log for more detail : {1}", reg.Name, e.Message), e);
                }
            }
        }

        // Run the EntityBeforeDeleteFlowBehavior
        public virtual void BeforeDelete()
        {
            // Same pattern again, for EntityBeforeDeleteFlowBehavior registrations of the runtime
            // type.
            List<ElementRegistration> entityBeforeSaveFlowBehaviors = ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(EntityBeforeDeleteFlowBehavior), false);
            foreach (ElementRegistration reg in entityBeforeSaveFlowBehaviors)
            {
                try
                {
                    TorveNor.Design.Flow.Flow flow = TorveNor.Design.Flow.FlowEngine.LoadFlowByID(reg.ComponentRegistrationId, false, true, false);
                    FlowStateData data = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(this.GetType(), data, null, this);
                    if (flow.IsEnabledAllRules(data))
                    {
                        FlowEngine.Start(flow, new FlowStateData(data));
                    }
                }
                catch (Exception e)
                {
                    throw new BusinessRuleException(String.Format("{0} has thrown the exception, Please check the log for more detail : {1}", reg.Name, e.Message), e);
                }
            }
        }

        // Run the EntityAfterDeleteFlowBehavior
        public virtual void AfterDelete()
        {
            // Same pattern for EntityAfterDeleteFlowBehavior registrations; an exception from any
            // flow reaches the caller as a BusinessRuleException.
            List<ElementRegistration> entityAfterSaveFlowBehaviors = ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(EntityAfterDeleteFlowBehavior), false);
            foreach (ElementRegistration reg in entityAfterSaveFlowBehaviors)
            {
                try
                {
                    TorveNor.Design.Flow.Flow flow = TorveNor.Design.Flow.FlowEngine.LoadFlowByID(reg.ComponentRegistrationId, false, true, false);
                    FlowStateData data = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(this.GetType(), data, null, this);
                    if (flow.IsEnabledAllRules(data))
                    {
                        FlowEngine.Start(flow, new FlowStateData(data));
                    }
                }
                catch (Exception e)
                {
                    throw new BusinessRuleException(String.Format("{0} has thrown the exception, Please check the log for more detail : {1}", reg.Name, e.Message), e);
                }
            }
        }
    }

    /// <summary>
    /// Record of one request, with an id, a status, an error and a result, plus a wait that a
    /// second thread can cut short.
    /// </summary>
    public class AsyncRequest : IDisposable
    {
        public const int DEFAULT_CHECK_STATUS_PERIOD = 2000;
        public const int DEFAULT_MAX_NUMBER_CHECK_STATUS = 7;
        /// <summary>
        /// Read from Settings on every access, so a settings change shows at the next read. The
        /// DEFAULT_ constants above are separate fixed values.
        /// </summary>
        public static int CHECK_STATUS_PERIOD
        {
            get
            {
                return Settings.GetSettings().AsyncCheckPeriod;
            }
        }

        public static int MAX_NUMBER_CHECK_STATUS
        {
            get
            {
                return Settings.GetSettings().AsyncNumChecks;
            }
        }

        public AsyncRequest()
        {
            // Each instance gets a new GUID string as its id and starts in Pending.
            this.Id = Guid.NewGuid().ToString();
            this.Status = RequestStatus.Pending;
        }

        public String Id { get; set; }

        public RequestStatus Status
        {
            get;
            set;
        }

        public String Error
        {
            get;
            set;
        }

        public Object ResultData
        {
            get;
            set;
        }

        /// <summary>
        /// Handle of the Wait under way, or null when none is; read and written only under
        /// waitLock.
        /// </summary>
        ManualResetEvent waitHandle;
        private readonly object waitLock = new object();

        /// <summary>
        /// Each call makes its own handle and publishes it under the lock, then blocks outside the
        /// lock so StopWait can take the lock and set it. It returns on a signal or on timeout and
        /// gives no result to tell the two apart. Afterwards it clears the field only if the field
        /// still holds its own handle, since a later Wait may have replaced it. A StopWait that
        /// runs before the handle is published does not affect this wait. Example: Wait(2 s) with
        /// StopWait 0.5 s later returns after about 0.5 s.
        /// </summary>
        internal void Wait(TimeSpan time)
        {
            ManualResetEvent handle = new ManualResetEvent(false);
            lock (waitLock)
            {
                waitHandle = handle;
            }
            handle.WaitOne(time);
            lock (waitLock)
            {
                if (waitHandle == handle)
                {
                    waitHandle = null;
                }
            }
            handle.Close();
        }

        /// <summary>
        /// Setting and clearing under one lock means each published handle is signalled at most
        /// once.
        /// </summary>
        internal void StopWait()
        {
            // StopWait sets and clears the handle, so calling it twice, or after Dispose,
            // does nothing.
            lock (waitLock)
            {
                if (waitHandle != null)
                {
                    waitHandle.Set();
                    waitHandle = null;
                }
            }
        }

        /// <summary>
        /// Closes and clears a handle that is still published, under the same lock StopWait uses.
        /// </summary>
        public void Dispose()
        {
            lock (waitLock)
            {
                if (waitHandle != null)
                {
                    waitHandle.Close();
                    waitHandle = null;
                }
            }
        }
    }
}

/*
 * Declares the WCF service contracts and plain interfaces for debugging, unit-testing and sampling
 * flows, rules and matrix rules, plus one contract for designer settings, along with two enums. No
 * method bodies exist here, so every behavior comes from the classes that implement these
 * interfaces. Each service-contract operation takes an AbstractUserContext as its first argument
 * and names its target through string ids such as session, tracking, context, unit test or sample
 * ids. Members without OperationContract stay off the wire and can be called only in-process
 * through the interface. The plain interfaces (data providers, progress data, sample providers)
 * carry no user context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// ServiceKnownType registers FlowDebugEvent with this contract's serializer, so instances of
	/// it can appear in messages even though no operation signature names that type. An
	/// implementing class must also supply every member of the long list of inherited interfaces,
	/// including both IInitializableService and IInitializable.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(FlowDebugEvent))]
	public interface IFlowDebugService : IFlowExecutionService, IExtensibleFolderService<FlowTrackingFolderData>, TorveNor.ServiceLayer.Services.Folder.IFolderService, IBaseEntityService<TorveNor.ServiceLayer.Services.Folder.Folder>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
	{
		[OperationContract]
		void SetDebugOptions(AbstractUserContext context, string flowSessionId, FlowDebugOptions[] options);
		[OperationContract]
		DataDescriptionDisplay[] GetCurrentDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID);
		[OperationContract]
		DataDescriptionDisplay[] GetAllContainedDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID, string name);
		/// <summary>
		/// Takes the same arguments as GetAllContainedDataDescription plus an int index; both
		/// return arrays of DataDescriptionDisplay for the named item.
		/// </summary>
		[OperationContract]
		DataDescriptionDisplay[] GetContainedDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID, string name, int index);
		[OperationContract]
		void StopDebugging(AbstractUserContext context, string flowSessionId);
		[OperationContract]
		void PauseExecution(AbstractUserContext context, string flowSessionId);
		/// <summary>
		/// Unlike PauseExecution and ExecuteOneStep, resuming also takes a flowStateDataContextId
		/// alongside the session id.
		/// </summary>
		[OperationContract]
		void ResumeExecution(AbstractUserContext context, string flowSessionId, string flowStateDataContextId);
		[OperationContract]
		void ExecuteOneStep(AbstractUserContext context, string flowSessionId);
		[OperationContract]
		bool IsPaused(AbstractUserContext context, string flowSessionId);
		[OperationContract]
		FlowPauseInfo[] GetPauseInformation(AbstractUserContext context, string flowSessionId);
		[OperationContract]
		FlowDebugInfo GetFlowDebugInfo(AbstractUserContext context, string flowSessionId);
		/// <summary>
		/// Ignoring breakpoints comes at three scopes, each adding one id: the whole session, one
		/// flow within the session, and one step of one flow within the session.
		/// </summary>
		[OperationContract]
		void IgnoreBreakpointsInSession(AbstractUserContext context, string flowSessionId);
		[OperationContract]
		void IgnoreBreakpointsInSessionForFlow(AbstractUserContext context, string flowSessionId, string flowID);
		[OperationContract]
		void IgnoreBreakpointsInSessionForFlowStep(AbstractUserContext context, string flowSessionId, string flowID, string flowStepID);
		/// <summary>
		/// The breakpoint operations take no session id, so breakpoints are addressed by the user
		/// context and by flow and step ids alone.
		/// </summary>
		[OperationContract]
		FlowBreakpoint[] GetMyBreakpoints(AbstractUserContext context);
		[OperationContract]
		FlowBreakpoint[] GetMyBreakpointsForFlow(AbstractUserContext context, string flowID);
		/// <summary>
		/// Despite its plural name, this returns a single FlowBreakpoint, whereas the two calls
		/// above return arrays.
		/// </summary>
		[OperationContract]
		FlowBreakpoint GetMyBreakpointsForFlowStep(AbstractUserContext context, string flowID, string flowStepID);
		[OperationContract]
		void AddBreakpoint(AbstractUserContext context, string flowId, string flowStepID);
		[OperationContract]
		void ClearAllBreakpoints(AbstractUserContext context);
		/// <summary>
		/// The step id is called stepID here and flowStepID in AddBreakpoint; both sit in the third
		/// position after the flow id.
		/// </summary>
		[OperationContract]
		void ClearBreakpoint(AbstractUserContext context, string flowID, string stepID);
		[OperationContract]
		void ClearBreakpointsInFlow(AbstractUserContext context, string flowID);
		[OperationContract]
		UnitTestResult EvaluateUnitTestForFlow(AbstractUserContext context, string flowId, string unitTestId);
		[OperationContract]
		UnitTest[] GetUnitTestsForFlow(AbstractUserContext context, string flowId);
		/// <summary>
		/// Both RunFlowWith operations return a FlowExecutionStateInstruction and take a
		/// caller-supplied tracking id. They differ in their input source: a stored unit test or an
		/// editing context id.
		/// </summary>
		[OperationContract]
		FlowExecutionStateInstruction RunFlowWithUnitTestAndTrackingId(AbstractUserContext context, string flowId, string unitTestId, string flowTrackingId);
		[OperationContract]
		FlowExecutionStateInstruction RunFlowWithEditingDataAndTrackingId(AbstractUserContext context, string flowId, string contextId, string flowTrackingId);
		/// <summary>
		/// Returns a DebugDataInfo, unlike the RunFlowWith operations, which return an execution
		/// instruction.
		/// </summary>
		[OperationContract]
		DebugDataInfo StartFlowDebug(AbstractUserContext context, DebugParameters parameters);
		/// <summary>
		/// Takes a DebugDataInfo as well as returning one, along with the sample data as DataPair
		/// values.
		/// </summary>
		[OperationContract]
		DebugDataInfo StartFlowSampling(AbstractUserContext context, string flowId, DataPair[] sampleData, DebugDataInfo ddi);
		/// <summary>
		/// Batch form taking many session ids, while StopDebugging handles a single session.
		/// </summary>
		[OperationContract]
		void StopDebugSessions(AbstractUserContext context, string[] sessionIds);
		[OperationContract]
		string GetOverrideDebugUIClassName(AbstractUserContext context, string flowId);
		[OperationContract]
		TorveNor.Design.Flow.Mapping.DynamicObject GetEditedUnitTestDynamicObject(AbstractUserContext userContext, string contextId);
		[OperationContract]
		UnitTest AddUnitTestFromContextId(AbstractUserContext context, string flowId, string contextId);
		[OperationContract]
		void SaveUnitTestFromContextId(AbstractUserContext context, string unitTestId, string contextId);
		[OperationContract]
		void DeleteUnitTest(AbstractUserContext context, string unitTestId);
		[OperationContract]
		DataDescription[] GetFlowInputsForDebug(AbstractUserContext context, string flowId);
		[OperationContract]
		bool FlowHasInputsForDebug(AbstractUserContext context, string flowId);
		[OperationContract]
		string ProfileFlowRun(AbstractUserContext context, DebugParameters parameters);
		[OperationContract]
		InitializeDebugStartData GetDataForDebugger(AbstractUserContext context, string flowId);
	}

	/// <summary>
	/// Registers MatrixRuleDebugEvent with the serializer in the same way FlowDebugEvent is
	/// registered on the flow contract, since no operation here names it directly.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(MatrixRuleDebugEvent))]
	public interface IMatrixRuleDebugService : IMatrixRuleExecutionService, IAuthenticatedService
	{
		[OperationContract]
		DebugDataInfo StartMatrixRuleDebug(AbstractUserContext context, DebugParameters parameters);
		[OperationContract]
		MatrixRuleDebugEntities GetMatrixRuleEntities(AbstractUserContext context, string debuggingEntityId);
		[OperationContract]
		MatrixRuleDebugEntities GetMatrixRuleEntitiesFromSession(AbstractUserContext context, string sessionId);
		/// <summary>
		/// Operations with this name and signature shape also appear on the flow and rule
		/// contracts, each returning a UnitTest built from a context id.
		/// </summary>
		[OperationContract]
		UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, string matrixRuleId, string contextId);
		[OperationContract]
		UnitTest[] GetUnitTests(AbstractUserContext userContext, string matrixRuleId);
		[OperationContract]
		UnitTestResult EvaluateUnitTestForRule(AbstractUserContext userContext, string matrixRuleId, string unitTestId);
		/// <summary>
		/// Takes a MappingContext and a unit test id and returns a string. No other member of this
		/// contract takes a MappingContext.
		/// </summary>
		[OperationContract]
		string RegisterContextForEditUnitTest(AbstractUserContext userContext, MappingContext mapping, string unitTestId);
		[OperationContract]
		void SaveUnitTestFromContextId(AbstractUserContext userContext, string unitTestId, string contextId);
		/// <summary>
		/// This member and AddUnitTestFromContext carry no OperationContract, so WCF does not
		/// expose them. They work on a DynamicObjectContextProvider object rather than a string
		/// context id.
		/// </summary>
		DynamicObjectContextProvider CreateContextForAddUnitTest(AbstractUserContext userContext, string matrixRuleId);
		string AddUnitTestFromContext(AbstractUserContext userContext, string ruleId, DynamicObjectContextProvider contextProvider);
		[OperationContract]
		void DeleteUnitTest(AbstractUserContext userContext, string unitTestId);
		[OperationContract]
		bool MatrixRuleHasInputsForDebug(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		DataDescription[] GetMatrixRuleInputsForDebug(AbstractUserContext userContext, string ruleId);
	}

	/// <summary>
	/// Registers RuleDebugEvent with the serializer for the same reason as the other two debug
	/// contracts.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(RuleDebugEvent))]
	public interface IRuleDebugService : IRuleExecutionService, IAuthenticatedService
	{
		/// <summary>
		/// The RunRule operations all return one DataPair and take a tracking id last. They differ
		/// in their input: none here, then a DataPair array, an editing context id, a stored input
		/// data id, or a unit test id.
		/// </summary>
		[OperationContract]
		DataPair RunRuleWithTrackingId(AbstractUserContext userContext, string ruleId, string ruleTrackingId);
		[OperationContract]
		DataPair RunRuleWithDataAndTrackingId(AbstractUserContext userContext, string ruleId, DataPair[] data, string ruleTrackingId);
		[OperationContract]
		DataPair RunRuleWithEditingDataAndTrackingId(AbstractUserContext userContext, string ruleId, string contextId, string ruleTrackingId);
		[OperationContract]
		DataPair RunRuleFromStoredDataAndTrackingId(AbstractUserContext userContext, string ruleId, string ruleInputDataId, string ruleTrackingId);
		[OperationContract]
		string GetOverrideDebugUIClassName(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, string ruleId, string contextId);
		/// <summary>
		/// Not an OperationContract, so it is reachable only in-process. It takes a context
		/// provider object where AddUnitTestFromContextId takes a string id.
		/// </summary>
		string AddUnitTestFromContext(AbstractUserContext userContext, string ruleId, DynamicObjectContextProvider contextProvider);
		[OperationContract]
		UnitTest[] GetUnitTestsForRule(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		UnitTestResult EvaluateUnitTestForRule(AbstractUserContext userContext, string ruleId, string unitTestId);
		[OperationContract]
		DataPair RunRuleWithUnitTestAndTrackingId(AbstractUserContext userContext, string ruleId, string unitTestId, string ruleTrackingId);
		/// <summary>
		/// Also in-process only; it returns the DynamicObjectContextProvider type that
		/// AddUnitTestFromContext accepts.
		/// </summary>
		DynamicObjectContextProvider CreateContextForAddUnitTest(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		void SaveUnitTestFromContextId(AbstractUserContext userContext, string unitTestId, string contextId);
		[OperationContract]
		void DeleteUnitTest(AbstractUserContext userContext, string unitTestId);
		[OperationContract]
		DataDescription[] GetRuleInputsForDebug(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		bool RuleHasInputsForDebug(AbstractUserContext userContext, string ruleId);
		[OperationContract]
		DebugDataInfo StartRuleDebug(AbstractUserContext context, DebugParameters parameters);
	}

	/// <summary>
	/// A plain interface rather than a service contract; both members work from an
	/// ElementRegistration instead of a user context and string ids.
	/// </summary>
	public interface IUnitTestsProvider
	{
		UnitTest[] GetUnitTests(ElementRegistration reg);
		void ProcessAfterImport(ElementRegistration reg);
	}

	/// <summary>
	/// Description attributes hold display text that differs from the member names. The explicit
	/// numbers keep each stored value fixed even if members are reordered.
	/// </summary>
	public enum InputDataSource
	{
		[Description("Input Data - Constant")]
		Constant = 0,
		[Description("From Flow")]
		FromFlow = 1,
	}

	public enum TestResult
	{
		/// <summary>
		/// Being zero, None is the value an uninitialized TestResult field or default(TestResult)
		/// takes.
		/// </summary>
		None = 0,
		Pass = 1,
		Fail = 2,
		Error = 3,
		NoError = 4,
		Missing = 5,
	}
}

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
	public interface IDebugDataProvider
	{
		/// <summary>
		/// The includeChildren flag lets one method serve callers that want only the top-level
		/// entities and callers that want nested ones too, returning them lazily as an IEnumerable.
		/// </summary>
		IEnumerable<AbstractDebugEntity> GetDebugData(bool includeChildren);
	}

	[ServiceContract]
	public interface IDebugDataService : IInitializableService, IInitializable
	{
		/// <summary>
		/// All three progress calls take resetDirtyFlag. The matrix rule variant returns an array
		/// of FlowProgressData, where the flow variant returns a single one.
		/// </summary>
		[OperationContract]
		FlowProgressData GetFlowProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag);
		[OperationContract]
		RuleProgressDataHolder GetRuleProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag);
		[OperationContract]
		FlowProgressData[] GetMatrixRuleProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag);
		[OperationContract]
		DataPair[] GetPages(AbstractUserContext context, string debuggingId);
		[OperationContract]
		DataPair[] GetSessionDebugPages(AbstractUserContext context, string debuggingId);
		[OperationContract]
		DataPair[] GetInputDataForNode(AbstractUserContext context, string debuggingId);
		/// <summary>
		/// Paged form of LoadAllNodes: startIndex and count select a slice of the debug tree
		/// events.
		/// </summary>
		[OperationContract]
		DebugTreeEvent[] LoadNodes(AbstractUserContext context, string debuggingId, int startIndex, int count);
		[OperationContract]
		DebugTreeEvent[] LoadAllNodes(AbstractUserContext context, string debuggingId);
		/// <summary>
		/// Takes many session ids and returns a string array.
		/// </summary>
		[OperationContract]
		string[] KeepSessionsAlive(AbstractUserContext context, string[] debuggingSessionIds);
		/// <summary>
		/// Takes the same array form as KeepSessionsAlive and returns nothing.
		/// </summary>
		[OperationContract]
		void DisposeSessions(AbstractUserContext context, string[] debuggingSessionIds);
		[OperationContract]
		ViewOnlyFormInstruction GetViewFormInstruction(AbstractUserContext context, string debuggingId);
		[OperationContract]
		bool ProcessAssignedForm(AbstractUserContext context, string assignmentId, string flowTrackingId, string stepTrackingId);
		[OperationContract]
		DataPair[] GetFlowProfilePages(AbstractUserContext context, string debuggingId);
		/// <summary>
		/// Switching global debugging on or off reports a bool, while the ignore, clear and
		/// settings calls below return nothing.
		/// </summary>
		[OperationContract]
		bool TurnOnGlobalDebugging(AbstractUserContext context);
		[OperationContract]
		bool TurnOffGlobalDebugging(AbstractUserContext context);
		[OperationContract]
		GlobalDebuggerStateEvent GetGlobalDebuggingState(AbstractUserContext context);
		[OperationContract]
		void IgnoreEntityInGlobalDebugger(AbstractUserContext context, string entityId);
		[OperationContract]
		void UnIgnoreEntityInGlobalDebugger(AbstractUserContext context, string entityId);
		[OperationContract]
		void ClearGlobalDebugging(AbstractUserContext context);
		[OperationContract]
		void SetGlobalGroupingStyle(AbstractUserContext context, GlobalDebugGroupingStyle groupingStyle);
		/// <summary>
		/// The timeout is given as a whole number of seconds in an int.
		/// </summary>
		[OperationContract]
		void SetGlobalCacheTimeout(AbstractUserContext context, int totalSeconds);
	}

	public interface IDebugTrackingDataProvider
	{
		string GetTrackingId();
	}

	public interface IDebuggerJsonProvider
	{
		object GetJsonDebugView();
	}

	public interface IFlowStepProgressData
	{
		/// <summary>
		/// IsDirty has a setter as well as a getter, so code outside the implementation can change
		/// it.
		/// </summary>
		bool IsDirty { get; set; }
		IEnumerable<FlowStepProgressData> GetProgressData();
	}
}

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
	/// <summary>
	/// CreatedOnDate is nullable, so a sample may have no creation date.
	/// </summary>
	public interface ISample
	{
		string Id { get; }
		string Name { get; }
		SampleCategory Category { get; }
		DateTime? CreatedOnDate { get; }
	}

	public interface ISampleDataProvider
	{
		string Name { get; }
		/// <summary>
		/// limitCount is nullable and pageIndex is not, so every call names a page while the size
		/// limit may be left out.
		/// </summary>
		ISample[] GetSampleList(TorveNor.ProjectConversion.DataDefinition[] defs, int? limitCount, int pageIndex);
		DataPair[] GetSampleDataById(string id);
	}

	/// <summary>
	/// Sample operations mostly take a MappingContext; GetSampleEntityById, AddSampleFromContextId,
	/// SaveSampleFromContextId, DeleteSample and UnRegisterContextProvider work from ids alone.
	/// </summary>
	[ServiceContract]
	public interface ISampleService
	{
		[OperationContract]
		SampleForTree GetSampleEntityById(AbstractUserContext userContext, string sampleId);
		[OperationContract]
		SampleForTree[] GetSamples(AbstractUserContext userContext, MappingContext mappingContext, string category, int? limitCount, int pageIndex);
		[OperationContract]
		SampleForTree[] SearchSamples(AbstractUserContext context, MappingContext mappingContext, string searchCriteria);
		/// <summary>
		/// Both RegisterContext operations return a string, as does AddSampleFromContextId.
		/// </summary>
		[OperationContract]
		string RegisterContextToAddSample(AbstractUserContext userContext, MappingContext mappingContext, string inputsContextId);
		[OperationContract]
		string RegisterContextToEditSample(AbstractUserContext userContext, MappingContext mappingContext, string sampleId);
		[OperationContract]
		string AddSampleFromContextId(AbstractUserContext userContext, string contextId);
		[OperationContract]
		void SaveSampleFromContextId(AbstractUserContext userContext, string sampleId, string contextId);
		[OperationContract]
		void DeleteSample(AbstractUserContext userContext, string sampleId);
		[OperationContract]
		void UnRegisterContextProvider(AbstractUserContext userContext, string contextId);
		[OperationContract]
		SampleCategory[] GetSampleCategories(AbstractUserContext context, MappingContext mappingContext);
		[OperationContract]
		SampleCategory GetSampleCategory(AbstractUserContext context, MappingContext mappingContext, string sampleId);
		[OperationContract]
		void EditSampleCategory(AbstractUserContext user, MappingContext context, string categoryId);
		[OperationContract]
		void RemoveSampleCategory(AbstractUserContext user, MappingContext context, string categoryId);
		[OperationContract]
		void SetSampleSetProviderSettings(AbstractUserContext user, MappingContext mappingContext, string providerId, DataPair[] settings);
		[OperationContract]
		void AddInputToDataHost(AbstractUserContext userContext, MappingContext mappingContext, string inputData);
		[OperationContract]
		void SyncAllData(AbstractUserContext userContext, MappingContext mappingContext);
		[OperationContract]
		void AddInputToSampleSet(AbstractUserContext userContext, MappingContext mappingContext, string inputName);
	}

	/// <summary>
	/// Extends ISampleDataProvider, which already has Name. ID and Category are declared here. ID
	/// is spelled differently from ISample.Id, so the two are separate members.
	/// </summary>
	[Writable]
	public interface ISampleSetDataProvider : ISampleDataProvider
	{
		string ID { get; }
		SampleCategory Category { get; }
		DataDescription[] GetDataDescriptions();
		void SetDataDescriptions(DataDescription[] data);
		void SaveSettings(DataPair[] settings);
		DataPair[] GetSettings();
	}
}

namespace TorveNor.Design.Flow.Service.Edit
{
	/// <summary>
	/// Each operation takes a user context. The first two address an element registration id, and
	/// the rest take a MappingContext.
	/// </summary>
	[ServiceContract]
	public interface ICommonDesignerService : IAuthenticatedService
	{
		[OperationContract]
		DesignerInfo GetDesignerInfo(AbstractUserContext userContext, string elementRegistrationId);
		[OperationContract]
		void SetDesignerInfo(AbstractUserContext userContext, string elementRegistrationId, DesignerInfo info);
		[OperationContract]
		void SetDesignerChanged(AbstractUserContext userContext, MappingContext mappingContext);
		[OperationContract]
		void ApplyDesignPattern(AbstractUserContext userContext, MappingContext mappingContext, string patternId);
		[OperationContract]
		void UnApplyDesignPattern(AbstractUserContext userContext, MappingContext mappingContext);
		[OperationContract]
		SaveDesignerInfo GetSaveDesignerInfo(AbstractUserContext userContext, MappingContext mappingContext);
	}
}

/*
 * Models an editable flow: the base class holds the steps, and this class adds the directed
 * connections between step outcomes plus stored settings for triggers, recursion, storage,
 * clearing and run messages. Connections live in one private list, and AddStepConnection and
 * RemoveStepConnection notify listeners and call ClearCache so the per-step lookup caches are
 * rebuilt. Loading takes two phases: Read fills the raw connection list, then ReadComplete drops
 * connections whose end steps have no owning flow, wires change handlers and rebuilds the main
 * annotation. Much of the behavior, including inputs, outputs, validation and rollback, is handed
 * to an IFlowBehavior that is created lazily from a stored type name. Annotations sit in an array
 * that UpdateAnnotations replaces as a whole before it raises its add, update and remove events.
 */
using TorveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Security;
using System.Data;

using System.Data.OleDb;

using TorveNor.Data.ORMapper;
using TorveNor.Utilities.ObjectSql;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// The CategoryInDialog attributes declare the groups and subgroups, such as Settings/Triggers,
	/// that the PropertyClassification attributes on the properties below refer to by name.
	/// </summary>
	[TorveNor.Design.Properties.CategoryClassification(-100, "Default")]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", "Flow Execution Messages", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", "Invalid Tracking Behavior", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", "Triggers", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Shape Defaults", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Colors", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Statistics", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", "Enabled", Collapsed = true, InDialog = false)]
	[TorveNor.Design.Properties.CategoryInDialog("Settings", "Service Settings", Collapsed = true, InDialog = false)]
	[TorveNor.Utilities.DoNotRegisterNativeType]
	public sealed class Flow : AbstractFlow<FlowStep>, TorveNor.Design.ConfigurationStorage.ISerializationFaultPolicyBehavior, TorveNor.Design.ConfigurationStorage.IBeforeWrite
	{
		/// <summary>
		/// Null until annotations are read or assigned; readers use Annotations, which returns an
		/// empty array in place of null.
		/// </summary>
		[WritableValue]
		private FlowAnnotation[] annotations;
		[WritableValue]
		private ClearDataOnException clearPolicy;
		[WritableValue]
		private ClearDataOnException rollbackEnabled;
		[WritableValue]
		private FlowStepTriggerBehavior beforeTriggerType;
		[WritableValue]
		private FlowStepTriggerBehavior afterTriggerType;
		[WritableValue]
		private FlowStepTriggerBehavior errorTriggerType;
		[WritableValue]
		private string beforeStepTrigger;
		[WritableValue]
		private string afterStepTrigger;
		[WritableValue]
		private string errorStepTrigger;
		/// <summary>
		/// Lazily computed flag; null means not yet computed. AddStep resets it so the next read of
		/// HasVolunteerSteps scans the steps again.
		/// </summary>
		private bool? hasVolunteerSteps;
		/// <summary>
		/// Cached result of CanClearIfSubFlow; null until its first call, and reused after that.
		/// </summary>
		private bool? canClear;
		[WritableValue]
		private FlowStorageType storagePolicy;
		[WritableValue]
		private StartFlowOption startNewFlow;
		/// <summary>
		/// Behavior instance created on demand by GetFlowBehavior; SetFlowBehaviorType sets it to
		/// null when the stored type name no longer matches it.
		/// </summary>
		private IFlowBehavior behavior;
		/// <summary>
		/// Maps from-step, then outcome name, to the steps that outcome leads to. GetNextSteps
		/// builds it in one pass over all connections, and ClearCache sets it to null to force a
		/// rebuild.
		/// </summary>
		private SyncDictionary<FlowStep, Dictionary<string, List<FlowStep>>> cacheOfStepsFollowing;
		/// <summary>
		/// Static, so one set of roots is shared by every Flow instance; SetConstantRoots assigns
		/// it and IsConstantName reads it.
		/// </summary>
		private static string[] constantRoots;

		/// <summary>
		/// Returns no extra descriptions; GetFlowInputs appends whatever this returns after the
		/// constants input.
		/// </summary>
		public TorveNor.Design.Flow.Mapping.DataDescription[] GetAdditionalDataDescriptions()
		{
			return new DataDescription[0];
		}

		public System.Boolean IsHtmlMode { get; }

		/// <summary>
		/// The only store of connections; StepConnections hands out a copy, and every cache here is
		/// derived from this list.
		/// </summary>
		private List<StepConnection> connections = new List<StepConnection>();
		[WritableValue]
		private string flowBehaviorType = null;
		[WritableValue]
		private RecursionCheckType recursionPolicy = RecursionCheckType.TopFlow;
		/// <summary>
		/// Default limit; the StopRecursionAt getter writes this value back whenever the field
		/// holds a value below 1.
		/// </summary>
		[WritableValue]
		private int stopRecursionAt = 20000;
		[WritableValue]
		private bool showStartupScreen = true;
		[WritableValue]
		private string promptMessage = "Form Session Not Found, Do You Want To Start A New One";
		[WritableValue]
		private string promptButtonName = "Restart";
		[WritableValue]
		private bool showOpenPortalButton = false;
		[WritableValue]
		private FlowRunUIBehavior flowRunUIBehavior = FlowRunUIBehavior.Default;
		[WritableValue]
		private TimeSpan flowStartedUIBehaviorDelay = TimeSpan.FromSeconds(3.0);
		[WritableValue]
		private string flowStartedUIMessage = "Flow Started";
		[WritableValue]
		private FlowEndedUIBehavior flowEndedUIBehavior = FlowEndedUIBehavior.ShowNotification;
		[WritableValue]
		private string flowCompletedMessage = "Flow Ended";
		/// <summary>
		/// Per-step cache of inbound connections, filled by GetInboundConnectionsFromStep and
		/// replaced with an empty dictionary by ClearCache.
		/// </summary>
		private SyncDictionary<FlowStep, StepConnection[]> cacheOfLinks = new SyncDictionary<FlowStep, StepConnection[]>();
		/// <summary>
		/// Per-step path data stored through SetCachedStepsBefore and read through
		/// GetCachedStepsBefore; ClearCache empties it as well.
		/// </summary>
		private SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]> cacheOfSteps = new SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]>();

		public Flow()
		{
		}

		/// <summary>
		/// Only the name is set; every other setting keeps its field initializer or type default.
		/// </summary>
		public Flow(string name)
		{
			Name = name;
		}

		/// <summary>
		/// The trigger type and trigger flow properties below each store the value and then raise a
		/// change notification under their own property name.
		/// </summary>
		[TorveNor.Design.Properties.PropertyClassification(0, "Before Trigger Type", "Settings", "Triggers")]
		public FlowStepTriggerBehavior BeforeTriggerType
		{
			get { return beforeTriggerType; }
			set
			{
				beforeTriggerType = value;
				OnPropertyChanged("BeforeTriggerType");
			}
		}

		[TorveNor.Design.Properties.PropertyClassification(2, "After Trigger Type", "Settings", "Triggers")]
		public FlowStepTriggerBehavior AfterTriggerType
		{
			get { return afterTriggerType; }
			set
			{
				afterTriggerType = value;
				OnPropertyChanged("AfterTriggerType");
			}
		}

		[TorveNor.Design.Properties.PropertyClassification(4, "Error Trigger Type", "Settings", "Triggers")]
		public FlowStepTriggerBehavior ErrorTriggerType
		{
			get { return errorTriggerType; }
			set
			{
				errorTriggerType = value;
				OnPropertyChanged("ErrorTriggerType");
			}
		}

		[TorveNor.Design.Properties.PropertyHiddenByValue("BeforeTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
		[TorveNor.Design.Properties.PropertyClassification(1, "Before Trigger Flow", "Settings", "Triggers")]
		[TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.BeforeStepTriggerBehavior")]
		public string BeforeStepTrigger
		{
			get { return beforeStepTrigger; }
			set
			{
				beforeStepTrigger = value;
				OnPropertyChanged("BeforeStepTrigger");
			}
		}

		[TorveNor.Design.Properties.PropertyHiddenByValue("AfterTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
		[TorveNor.Design.Properties.PropertyClassification(3, "After Trigger Flow", "Settings", "Triggers")]
		[TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.AfterStepTriggerBehavior")]
		public string AfterStepTrigger
		{
			get { return afterStepTrigger; }
			set
			{
				afterStepTrigger = value;
				OnPropertyChanged("AfterStepTrigger");
			}
		}

		[TorveNor.Design.Properties.PropertyHiddenByValue("ErrorTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
		[TorveNor.Design.Properties.PropertyClassification(5, "Error Trigger Flow", "Settings", "Triggers")]
		[TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.ErrorTriggerBehavior")]
		public string ErrorStepTrigger
		{
			get { return errorStepTrigger; }
			set
			{
				errorStepTrigger = value;
				OnPropertyChanged("ErrorStepTrigger");
			}
		}

		/// <summary>
		/// Scans once for steps whose wrapped type is IVolunteerToRunStep and caches the result;
		/// AddStep clears the cache so a newly added volunteer step is picked up.
		/// </summary>
		public bool HasVolunteerSteps
		{
			get
			{
				if (!hasVolunteerSteps.HasValue)
					hasVolunteerSteps = ArrayUtilities.IsNotEmpty(GetStepsOfType(typeof(IVolunteerToRunStep)));
				return hasVolunteerSteps.Value;
			}
		}

		[TorveNor.Utilities.Data.ObjectComparison.SkipInComparison]
		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowStartupScreen
		{
			get { return showStartupScreen; }
			// Unlike most settings, this one is excluded from object comparison and hidden in the
			// property grid.
			set { this.ChangeProperty(ref showStartupScreen, value, new[] { "ShowStartupScreen" }); }
		}

		[TorveNor.Design.Properties.PropertyClassification(10, "Recursion Policy", "Settings")]
		public RecursionCheckType RecursionPolicy
		{
			get { return recursionPolicy; }
			set
			{
				// The main annotation shows the policy, so it is rebuilt only when ChangeProperty
				// reports a change. DoRecursionCheck is also notified because its value comes from
				// this field.
				if (this.ChangeProperty(ref recursionPolicy, value, new[] { "RecursionPolicy", "DoRecursionCheck" }))
					UpdateMainAnnotation();
			}
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public bool DoRecursionCheck
		{
			// True only for ThisFlow and TopFlow; any other policy value, Off included, turns the
			// check off.
			get { return recursionPolicy == RecursionCheckType.ThisFlow || recursionPolicy == RecursionCheckType.TopFlow; }
		}

		[TorveNor.Design.Properties.PropertyHiddenByValue("DoRecursionCheck", false, true)]
		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowStopRecursionAt", false)]
		[TorveNor.Design.Properties.PropertyClassification(15, "Stop Recursion at", "Settings")]
		public int StopRecursionAt
		{
			get
			{
				// The setter does not check its value, so the repair happens here: a stored 0 or
				// -5 is overwritten with 20000 and 20000 is returned.
				if (stopRecursionAt < 1)
					stopRecursionAt = 20000;
				return stopRecursionAt;
			}
			set
			{
				// The main annotation lists Max Recursions, so it is refreshed only when the value
				// actually changes.
				if (this.ChangeProperty(ref stopRecursionAt, value, new[] { "StopRecursionAt" }))
					UpdateMainAnnotation();
			}
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowStopRecursionAt
		{
			// The limit is shown unless the behavior supplies every runtime parameter itself; with
			// no behavior it is shown.
			get
			{
				IFlowBehavior flowBehavior = GetFlowBehavior();
				if (flowBehavior == null)
					return true;
				return !flowBehavior.AllRuntimeParametersComeFromFlowBehavior;
			}
		}

		/// <summary>
		/// A flow can be cleared only if none of its own non-linked steps wraps IKeepStartData and
		/// every linked sub flow that can be found can be cleared too. For example, step B links to
		/// flow X, and X holds an IKeepStartData step, so X returns false and so does this flow.
		/// Linked steps with an empty RegistrationId, or whose flow FlowEngine.GetFlow cannot find,
		/// are ignored. The first failing sub flow stops the loop.
		/// </summary>
		public bool CanClearIfSubFlow()
		{
			if (!canClear.HasValue)
			{
				// The provisional value is stored before any sub flow is checked, and the loop
				// below can only lower it to false.
				canClear = !Steps.Where(s => !(s.WrappedStep is LinkedFlowStep)).Any(s => s.WrappedStep is IKeepStartData);
				if (canClear.Value && Steps.Any(s => s.WrappedStep is LinkedFlowStep))
				{
					foreach (FlowStep linkedStep in Steps.Where(s => s.WrappedStep is LinkedFlowStep))
					{
						LinkedFlowStep linkedFlowStep = linkedStep.WrappedStep as LinkedFlowStep;
						if (!string.IsNullOrEmpty(linkedFlowStep.RegistrationId))
						{
							Flow subFlow = FlowEngine.GetFlow(linkedFlowStep.RegistrationId);
							if (subFlow != null && !subFlow.CanClearIfSubFlow())
							{
								canClear = false;
								break;
							}
						}
					}
				}
			}
			return canClear.Value;
		}

		[WritableValue]
		[TorveNor.Design.Properties.PropertyHidden]
		public bool IsAgentFlow { get; set; }

		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowStoragePolicy", false)]
		[TorveNor.Design.Properties.PropertyClassification(20, "Storage Policy", "Settings")]
		public FlowStorageType StoragePolicy
		{
			get { return storagePolicy; }
			set { this.ChangeProperty(ref storagePolicy, value, new[] { "StoragePolicy" }); }
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowStoragePolicy
		{
			// Storage policy is shown when there is no behavior, or when the behavior leaves
			// runtime parameters to the flow and allows flow storage.
			get
			{
				IFlowBehavior flowBehavior = GetFlowBehavior();
				if (flowBehavior == null)
					return true;
				return !flowBehavior.AllRuntimeParametersComeFromFlowBehavior && flowBehavior.AllowFlowStorage;
			}
		}

		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowClearPolicy", false)]
		[TorveNor.Design.Properties.PropertyClassification(30, "Clear Policy On Exception", "Settings")]
		public ClearDataOnException ClearPolicy
		{
			get { return clearPolicy; }
			set { this.ChangeProperty(ref clearPolicy, value, new[] { "ClearPolicy" }); }
		}

		/// <summary>
		/// Visibility comes from ShowClearPolicy, the same switch used by ClearPolicy.
		/// </summary>
		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowClearPolicy", false)]
		[TorveNor.Design.Properties.PropertyClassification(31, "Rollback Enabled", "Settings")]
		public ClearDataOnException RollbackEnabled
		{
			get { return rollbackEnabled; }
			set { this.ChangeProperty(ref rollbackEnabled, value, new[] { "RollbackEnabled" }); }
		}

		/// <summary>
		/// The behavior decides when it owns all runtime parameters or when the field is
		/// UseDefault. Otherwise rollback is on for Yes and for the enum's zero value, and off for
		/// anything else. For example, with a behavior that does not own parameters, a field set to
		/// Yes gives true, while UseDefault returns the behavior's RollbackEnabled.
		/// </summary>
		public bool IsRollbackEnabled()
		{
			IFlowBehavior flowBehavior = GetFlowBehavior();
			if (flowBehavior != null && (flowBehavior.AllRuntimeParametersComeFromFlowBehavior || rollbackEnabled == ClearDataOnException.UseDefault))
				return flowBehavior.RollbackEnabled;
			return rollbackEnabled == default(ClearDataOnException) || rollbackEnabled == ClearDataOnException.Yes;
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowClearPolicy
		{
			get
			{
				// Clear and rollback settings are shown unless the behavior supplies all runtime
				// parameters.
				IFlowBehavior flowBehavior = GetFlowBehavior();
				if (flowBehavior == null)
					return true;
				return !flowBehavior.AllRuntimeParametersComeFromFlowBehavior;
			}
		}

		[TorveNor.Design.Properties.PropertyClassification(0, "Start New Flow", "Settings", "Invalid Tracking Behavior")]
		public StartFlowOption StartNewFlow
		{
			get { return startNewFlow; }
			set { this.ChangeProperty(ref startNewFlow, value, new[] { "StartNewFlow" }); }
		}

		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowStartFlowOption", false)]
		[TorveNor.Design.Properties.PropertyClassification(1, "Prompt Message", "Settings", "Invalid Tracking Behavior")]
		public string PromptMessage
		{
			get { return promptMessage; }
			set { this.ChangeProperty(ref promptMessage, value, new[] { "PromptMessage" }); }
		}

		[TorveNor.Design.Properties.PropertyClassification(2, "Prompt Button Name", "Settings", "Invalid Tracking Behavior")]
		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowStartFlowOption", false)]
		public string PromptButtonName
		{
			get { return promptButtonName; }
			set { this.ChangeProperty(ref promptButtonName, value, new[] { "PromptButtonName" }); }
		}

		[TorveNor.Design.Properties.BooleanPropertyHidden("ShowStartFlowOption", false)]
		[TorveNor.Design.Properties.PropertyClassification(3, "Show Open Portal Button", "Settings", "Invalid Tracking Behavior")]
		public bool ShowOpenPortalButton
		{
			get { return showOpenPortalButton; }
			set { this.ChangeProperty(ref showOpenPortalButton, value, new[] { "ShowOpenPortalButton" }); }
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowStartFlowOption
		{
			// Prompt message, button name and portal button are shown only when StartNewFlow is
			// Prompt.
			get { return StartNewFlow == StartFlowOption.Prompt; }
		}

		[TorveNor.Design.Properties.PropertyClassification(0, "Flow Started UI Behavior", "Settings", "Flow Execution Messages")]
		public FlowRunUIBehavior FlowRunUIBehavior
		{
			get { return flowRunUIBehavior; }
			// The run message settings below assign their fields directly and raise no change
			// notification, unlike the settings above.
			set { flowRunUIBehavior = value; }
		}

		[TorveNor.Design.Properties.PropertyClassification(1, "Flow Started UI Delay", "Settings", "Flow Execution Messages")]
		public TimeSpan FlowStartedUIBehaviorDelay
		{
			get { return flowStartedUIBehaviorDelay; }
			set { flowStartedUIBehaviorDelay = value; }
		}

		[TorveNor.Design.Properties.PropertyClassification(2, "Flow Started UI Message", "Settings", "Flow Execution Messages")]
		public string FlowStartedUIMessage
		{
			get { return flowStartedUIMessage; }
			set { flowStartedUIMessage = value; }
		}

		[TorveNor.Design.Properties.PropertyClassification(3, "Flow Ended UI Behavior", "Settings", "Flow Execution Messages")]
		public FlowEndedUIBehavior FlowEndedUIBehavior
		{
			get { return flowEndedUIBehavior; }
			set { flowEndedUIBehavior = value; }
		}

		[TorveNor.Design.Properties.PropertyClassification(4, "Flow Ended UI Message", "Settings", "Flow Execution Messages")]
		public string FlowCompletedMessage
		{
			get { return flowCompletedMessage; }
			set { flowCompletedMessage = value; }
		}

		/// <summary>
		/// The order of the result is: the inputs from the behavior after it has processed the base
		/// declaration, then the flow constants input if no input already has that name, then the
		/// additional descriptions. For example, if the behavior returns [Customer], the result is
		/// [Customer, constants input]. A null result from the behavior adds nothing.
		/// </summary>
		public override DataDescription[] GetFlowInputs()
		{
			List<DataDescription> inputs = new List<DataDescription>();
			DataDescription[] declaredInputs = GetFlowBehavior().ProcessInputDeclaration(this, base.GetFlowInputs());
			if (declaredInputs != null)
				inputs.AddRange(declaredInputs);
			if (inputs.FirstOrDefault(o => o.Name == INPUT_FLOW_CONSTANTS_NAME) == null)
				inputs.Add(new DataDescription(FlowConstantDataType, INPUT_FLOW_CONSTANTS_NAME, false, false, true));
			if (GetAdditionalDataDescriptions() != null)
				inputs.AddRange(GetAdditionalDataDescriptions());
			return inputs.ToArray();
		}

		/// <summary>
		/// Callers must use the returned step. When not in HTML mode, adding a step whose wrapped
		/// type matches an existing step at the same X and Y that has no outbound connections
		/// returns that existing step, and the new one is never added.
		/// </summary>
		public override FlowStep AddStep(FlowStep step)
		{
			if (step == null)
				throw new ArgumentNullException("step");
			// The cached volunteer-step flag is reset before the possible early return, so the
			// next HasVolunteerSteps read rescans either way.
			hasVolunteerSteps = null;
			if (!IsHtmlMode && step.WrappedStep != null)
			{
				FlowStep existing = GetStepsOfType(step.WrappedStep.GetType()).FirstOrDefault(s => s.X == step.X && s.Y == step.Y && (GetOutboundConnectionsFromStep(s) == null || GetOutboundConnectionsFromStep(s).Length == 0));
				if (existing != null)
					return existing;
			}
			// The step's owner is set before the base adds it, and the step returned by the base
			// replaces the argument.
			step.Flow = this;
			step = base.AddStep(step);
			return step;
		}

		public override void RemoveStep(FlowStep step)
		{
			if (step == null)
				throw new ArgumentNullException("step");
			// After the base removal, the wrapped step is told through IAddedToFlow, its owner is
			// detached and all lookup caches are dropped.
			base.RemoveStep(step);
			(step.WrappedStep as IAddedToFlow)?.RemovedFromFlow();
			step.Flow = null;
			ClearCache();
		}

		protected override void OnFlowStepRead(FlowStep step)
		{
			// Only an unowned step is claimed. ReadComplete later drops every connection whose end
			// step has no Flow, so steps left unowned here would lose their links.
			if (step != null && step.Flow == null)
				step.Flow = this;
		}

		/// <summary>
		/// Removes every connection into and out of the step, and then splices the gap when the
		/// step had at least one inbound link and exactly one outbound link. For example, A→S→B
		/// becomes A→B, keeping A's outcome name and from-port and using the old target port on B.
		/// With two outbound links nothing is respliced.
		/// </summary>
		protected override void OnRemovingStep(FlowStep step)
		{
			if (step == null)
				throw new ArgumentNullException("step");
			// Both arrays are taken before any removal; RemoveStepConnection clears the caches, so
			// these copies keep the original link set for the splice below.
			StepConnection[] inbound = GetInboundConnectionsFromStep(step) ?? new StepConnection[0];
			StepConnection[] outbound = GetOutboundConnectionsFromStep(step) ?? new StepConnection[0];
			foreach (StepConnection connection in inbound.Concat(outbound))
				RemoveStepConnection(connection);

			if (inbound.Length != 0 && outbound.Length == 1)
			{
				FlowStep nextStep = outbound.FirstOrDefault()?.ToStep;
				if (nextStep != null)
				{
					int toPortNumber = outbound.FirstOrDefault().ToPortNumber;
					foreach (StepConnection connection in inbound)
					{
						// An inbound link that already comes from the next step is skipped, so the
						// splice never links that step to itself.
						if (object.Equals(connection.FromStep, nextStep))
							continue;
						AddStepConnection(connection.FromStep, connection.FromOutcomeName, connection.FromPortNumber, nextStep, toPortNumber);
					}
				}
			}
		}

		/// <summary>
		/// Finds the annotation with Id MainAnnotation, or creates a new one. It then sets a fixed
		/// position of 50,550 and a size of 300 by 150, and replaces its rich text with HTML
		/// listing the flow name, the recursion policy and, unless the policy is Off, the recursion
		/// limit read through StopRecursionAt.
		/// </summary>
		public void UpdateMainAnnotation()
		{
			RichTextAnnotation mainAnnotation = annotations?.FirstOrDefault(a => a.Id == "MainAnnotation") as RichTextAnnotation;
			if (mainAnnotation == null)
				mainAnnotation = new RichTextAnnotation();
			mainAnnotation.DisplayX = 50.0;
			mainAnnotation.DisplayY = 550.0;
			mainAnnotation.DisplayHeight = 150.0;
			mainAnnotation.DisplayWidth = 300.0;
			mainAnnotation.Id = "MainAnnotation";

			StringBuilder text = new StringBuilder();
			text.AppendLine("<html>");
			text.AppendLine("<p>");
			text.AppendLine("<b><u>Flow Name: " + Name + "</u></b><br></br>");
			text.AppendLine("<b>Recursion Policy:</b> " + RecursionPolicy.ToString() + "<br></br>");
			if (RecursionPolicy != RecursionCheckType.Off)
				text.AppendLine("<b>Max Recursions:</b> " + StopRecursionAt.ToString());
			text.AppendLine("</p>");
			text.AppendLine("</html>");
			mainAnnotation.RichText = text.ToString();
		}

		/// <summary>
		/// Stores the type's full name and drops the cached instance if it is of another type, so
		/// that GetFlowBehavior builds the new one. The behavior is told of the assignment before
		/// FlowEngine refreshes the flow. A null type throws ArgumentNullException.
		/// </summary>
		public void SetFlowBehaviorType(Type behaviorType)
		{
			if (behaviorType == null)
				throw new ArgumentNullException("behaviorType");
			flowBehaviorType = behaviorType.FullName;
			if (behavior != null && behavior.GetType().FullName != flowBehaviorType)
				behavior = null;
			if (GetFlowBehavior() != null)
				GetFlowBehavior().OnBehaviorAssigned(this);
			FlowEngine.RefreshFlow(this);
		}

		/// <summary>
		/// Returns the cached instance if there is one. With no stored type name it creates and
		/// caches DefaultFlowBehavior. Otherwise it resolves the full name and creates the type
		/// with Activator.CreateInstance, so the type needs a public parameterless constructor. A
		/// name that cannot be resolved throws an Exception naming it.
		/// </summary>
		public IFlowBehavior GetFlowBehavior()
		{
			if (behavior != null)
				return behavior;
			if (string.IsNullOrEmpty(flowBehaviorType))
			{
				behavior = new DefaultFlowBehavior();
				return behavior;
			}
			Type type = TypeUtilities.FindTypeByFullName(flowBehaviorType, false);
			if (type == null)
				throw new Exception(string.Format("Cannot find flow behavior type '{0}'.", flowBehaviorType));
			behavior = (IFlowBehavior)Activator.CreateInstance(type);
			return behavior;
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public override bool ShowFlowInputs
		{
			// Visibility of flow inputs and the declared inputs below both come from the behavior,
			// which receives the base declaration to adjust.
			get { return GetFlowBehavior().ShowFlowInputData(this); }
		}

		public override DataDescription[] InputData
		{
			get { return GetFlowBehavior().GetDeclaredFlowInputs(this, base.InputData); }
		}

		public event FlowStepLinkEventHandler<FlowStep> FlowStepLinkAdded;
		public event FlowStepLinkEventHandler<FlowStep> FlowStepLinkRemoved;

		/// <summary>
		/// A copy of the list; changing the returned array does not change the flow.
		/// </summary>
		public StepConnection[] StepConnections
		{
			get { return connections.ToArray(); }
		}

		/// <summary>
		/// When no outcome name is given and the source step has dynamic outbound paths, the first
		/// path not yet used by an outbound connection is chosen. If all are used, a new name
		/// [outcome N] is made with the smallest N not already a path, and it is appended to the
		/// step's paths. For example, with paths Yes and No both connected, [outcome 0] is added;
		/// the next such call adds [outcome 1].
		/// </summary>
		public StepConnection AddStepConnection(FlowStep from, string fromOutcomeName, int fromPortNumber, FlowStep to, int toPortNumber, params StepConnectionWaypoint[] waypoints)
		{
			if (string.IsNullOrWhiteSpace(fromOutcomeName))
			{
				IStepWithDynamicOutboundPaths dynamicStep = from.WrappedStep as IStepWithDynamicOutboundPaths;
				if (dynamicStep != null)
				{
					string[] connected = GetOutboundConnectionsFromStep(from).Select(o => o.FromOutcomeName).ToArray();
					string freeOutcome = (dynamicStep.OutcomePaths ?? new string[0]).FirstOrDefault(p => !connected.Contains(p));
					if (string.IsNullOrWhiteSpace(freeOutcome))
					{
						int index = 0;
						do
						{
							fromOutcomeName = string.Format("[outcome {0}]", index++);
						}
						while ((dynamicStep.OutcomePaths ?? new string[0]).Contains(fromOutcomeName));
						dynamicStep.OutcomePaths = (dynamicStep.OutcomePaths ?? new string[0]).Concat(new[] { fromOutcomeName }).ToArray();
					}
					else
					{
						fromOutcomeName = freeOutcome;
					}
				}
			}

			// The connection is owned and subscribed before it is added, and the caches are
			// cleared before the added event fires, so handlers see fresh lookups. The source
			// step, the behavior and both end steps are notified in that order afterwards.
			StepConnection connection = new StepConnection(from, fromOutcomeName, to)
			{
				FromPortNumber = fromPortNumber,
				ToPortNumber = toPortNumber,
				Waypoints = waypoints
			};
			connection.Flow = this;
			connection.PropertyChanged += OnFlowStepLinkPropertyChanged;
			connections.Add(connection);
			ClearCache();
			FlowStepLinkAdded?.Invoke(this, new FlowStepLinkEventArgs<FlowStep>(this, connection));
			(from.WrappedStep as IDynamicOutcomeStep)?.OutcomeConnectionsChanged();
			GetFlowBehavior()?.OnLinkAdded(this, connection);
			(connection.FromStep?.WrappedStep as IFlowLinkChanged)?.OutboundLinkChanged();
			(connection.ToStep?.WrappedStep as IFlowLinkChanged)?.InboundLinkChanged();
			return connection;
		}

		/// <summary>
		/// The source step is captured first, and the handler is removed before the list entry, so
		/// later property changes on this connection are not forwarded. The removed event fires
		/// while connection.Flow still points here; ownership is cleared after it.
		/// </summary>
		public void RemoveStepConnection(StepConnection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			FlowStep fromStep = connection.FromStep;
			connection.PropertyChanged -= OnFlowStepLinkPropertyChanged;
			connections.Remove(connection);
			FlowStepLinkRemoved?.Invoke(this, new FlowStepLinkEventArgs<FlowStep>(this, connection));
			connection.Flow = null;
			(fromStep?.WrappedStep as IDynamicOutcomeStep)?.OutcomeConnectionsChanged();
			(connection.FromStep?.WrappedStep as IFlowLinkChanged)?.OutboundLinkChanged();
			(connection.ToStep?.WrappedStep as IFlowLinkChanged)?.InboundLinkChanged();
			ClearCache();
		}

		/// <summary>
		/// Inbound links are matched by reference on ToStep and cached per step until ClearCache.
		/// The cached array itself is returned again on later calls, so callers should not modify
		/// it.
		/// </summary>
		public StepConnection[] GetInboundConnectionsFromStep(FlowStep step)
		{
			StepConnection[] cached = null;
			if (cacheOfLinks.TryGetValue(step, out cached))
				return cached;
			StepConnection[] inbound = connections.Where(c => c != null && (object)c.ToStep == (object)step).ToArray();
			cacheOfLinks[step] = inbound;
			return inbound;
		}

		/// <summary>
		/// Not cached: every call scans the whole connection list, matching FromStep by reference.
		/// </summary>
		public StepConnection[] GetOutboundConnectionsFromStep(FlowStep step)
		{
			return connections.Where(c => c != null && (object)c.FromStep == (object)step).ToArray();
		}

		/// <summary>
		/// The outcome filter uses string equality, which is exact and case-sensitive.
		/// </summary>
		public StepConnection[] GetOutboundConnectionsFromStep(FlowStep step, string outcomeName)
		{
			return connections.Where(c => c != null && (object)c.FromStep == (object)step && c.FromOutcomeName == outcomeName).ToArray();
		}

		/// <summary>
		/// Lists the exit points of the step that have no outbound connection. For example, with
		/// exits Done and Error and only Done connected, it returns [Error]. A step with null
		/// OutcomeScenarios yields an empty array.
		/// </summary>
		public string[] GetUnhandledOutcomesFromStep(FlowStep step)
		{
			List<string> unhandled = new List<string>();
			foreach (OutcomeScenarioData scenario in step.OutcomeScenarios ?? new OutcomeScenarioData[0])
			{
				StepConnection[] outbound = GetOutboundConnectionsFromStep(step, scenario.ExitPointName);
				if (outbound == null || outbound.Length == 0)
					unhandled.Add(scenario.ExitPointName);
			}
			return unhandled.ToArray();
		}

		/// <summary>
		/// On the first call after ClearCache, the from-step and outcome map is built from all
		/// connections. Connections with a null FromStep or a null outcome name are skipped, and
		/// several links from one outcome keep list order. A from-step or outcome with no links
		/// gives an empty array. A null outcome makes Dictionary.TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public FlowStep[] GetNextSteps(FlowStep from, string outcome)
		{
			if (cacheOfStepsFollowing == null)
			{
				SyncDictionary<FlowStep, Dictionary<string, List<FlowStep>>> stepsFollowing = new SyncDictionary<FlowStep, Dictionary<string, List<FlowStep>>>();
				foreach (StepConnection connection in connections)
				{
					Dictionary<string, List<FlowStep>> byOutcome = null;
					if (connection.FromStep != null)
					{
						if (!stepsFollowing.TryGetValue(connection.FromStep, out byOutcome))
						{
							byOutcome = new Dictionary<string, List<FlowStep>>();
							stepsFollowing[connection.FromStep] = byOutcome;
						}
						List<FlowStep> nextSteps = null;
						if (connection.FromOutcomeName != null)
						{
							if (!byOutcome.TryGetValue(connection.FromOutcomeName, out nextSteps))
							{
								nextSteps = new List<FlowStep>();
								byOutcome[connection.FromOutcomeName] = nextSteps;
							}
							nextSteps.Add(connection.ToStep);
						}
					}
				}
				cacheOfStepsFollowing = stepsFollowing;
			}

			Dictionary<string, List<FlowStep>> outcomes = null;
			if (cacheOfStepsFollowing.TryGetValue(from, out outcomes))
			{
				List<FlowStep> steps = null;
				if (outcomes.TryGetValue(outcome, out steps))
					return steps.ToArray();
			}
			return new FlowStep[0];
		}

		/// <summary>
		/// Returns the first connection with a matching Id, or null when none matches.
		/// </summary>
		public StepConnection GetStepConnectionById(string stepConnectionId)
		{
			return connections.FirstOrDefault(c => c.Id == stepConnectionId);
		}

		private void OnFlowStepLinkPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			StepConnection connection = sender as StepConnection;
			if (connection == null)
				return;
			// Events from a connection no longer in the list are ignored, so a removed connection
			// cannot raise changes on this flow.
			if (!connections.Contains(connection))
				return;
			InvokePropertyChanged(sender, args);
		}

		/// <summary>
		/// Connections are stored as connections_count plus keys connections_0, connections_1 and
		/// so on, matching Save. No handlers or ownership are set here; ReadComplete does that once
		/// steps are fully loaded.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);
			connections.Clear();
			int count = stream.GetValue<int>("connections_count");
			for (int i = 0; i < count; i++)
			{
				StepConnection connection = stream.GetValue<StepConnection>(string.Format("connections_{0}", i));
				connections.Add(connection);
			}
		}

		public override void ReadComplete()
		{
			base.ReadComplete();
			// A connection is dropped when either end step is null or has no owning flow; the
			// null-conditional makes a missing step count as unowned.
			connections.RemoveAll(c => c.FromStep?.Flow == null || c.ToStep?.Flow == null);
			foreach (StepConnection connection in connections)
			{
				if (connection.Flow == null)
					connection.Flow = this;
				connection.PropertyChanged += OnFlowStepLinkPropertyChanged;
			}

			List<FlowAnnotation> readAnnotations = new List<FlowAnnotation>();
			int stepCount = steps.Count;
			// Each stored annotation is subscribed to the update handler, and the array is rebuilt
			// from the annotations that pass the step-count comparison.
			foreach (FlowAnnotation annotation in (annotations ?? new FlowAnnotation[0]).ToArray())
			{
				annotation.PropertyChanged += OnAnnotationPropertyChanged;
				if (stepCount == steps.Count)
					readAnnotations.Add(annotation);
				else
					stepCount = steps.Count;
			}
			annotations = readAnnotations.ToArray();

			// Dynamic outcome steps are told that their connections changed, because some may have
			// been dropped above. The caches are cleared and the main annotation is rebuilt with
			// the loaded settings.
			foreach (FlowStep step in steps)
			{
				(step.WrappedStep as IDynamicOutcomeStep)?.OutcomeConnectionsChanged();
			}
			ClearCache();
			UpdateMainAnnotation();
		}

		public override void Save(WriteStream stream)
		{
			base.Save(stream);
			// For flows generated as a service, an input with an invalid field name or named data
			// throws BusinessRuleException. Because base.Save has already run, the stream then
			// holds only the base data.
			if (GenerateService && Input != null)
			{
				foreach (FlowInputDataDescription input in Input)
				{
					if (StringUtils.IsInvalidFieldName(input.Name) || input.Name == "data")
						throw new BusinessRuleException("\"" + input.Name + "\" cannot be input to flow that is being generated as a service");
				}
			}
			// Written as a count followed by indexed keys, in the format Read expects.
			stream.Add("connections_count", connections.Count);
			for (int i = 0; i < connections.Count; i++)
				stream.Add(string.Format("connections_{0}", i), connections[i]);
			if (Steps != null)
			{
				foreach (FlowStep step in Steps)
					step.ClearCaches();
			}
		}

		/// <summary>
		/// Removes outbound links whose outcome name is no longer one of the step's exit points.
		/// For example, after an exit is renamed from OK to Success, the link from OK is dropped.
		/// An unknown id throws InvalidOperationException. The loop walks a copied array, so
		/// removals inside it do not disturb the enumeration.
		/// </summary>
		internal void StepDataChanged(string flowStepId)
		{
			FlowStep step = GetStepById(flowStepId);
			if (step == null)
				throw new InvalidOperationException("Flow step id not found.");
			string[] outcomeNames = (step.OutcomeScenarios ?? new OutcomeScenarioData[0]).Select(osd => osd.ExitPointName).ToArray();
			foreach (StepConnection connection in GetOutboundConnectionsFromStep(step))
			{
				if (!outcomeNames.Contains(connection.FromOutcomeName))
					RemoveStepConnection(connection);
			}
			ClearCache();
		}

		/// <summary>
		/// Gathers the behavior's issues and then runs CheckEndSteps, so validating can add or
		/// remove end steps; CheckEndSteps itself reports no issues.
		/// </summary>
		protected override ValidationIssue[] ValidateFlow()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (GetFlowBehavior() != null)
			{
				ValidationIssue[] behaviorIssues = GetFlowBehavior().RunFlowValidation(this);
				if (behaviorIssues != null)
					issues.AddRange(behaviorIssues);
			}
			CheckEndSteps();
			return issues.ToArray();
		}

		/// <summary>
		/// Acts only when the behavior constrains outputs and supplies default outputs. Each output
		/// gets a matching end step, created at X 600 if missing, and its input definitions are
		/// copied from the output data; end steps matching no output are removed. Y starts at 100
		/// and grows by 100 per output, even for existing steps. For example, with outputs Done and
		/// Failed and end steps Done and Old, Failed is created at (600,200) and Old is removed.
		/// </summary>
		private void CheckEndSteps()
		{
			IFlowBehavior behavior = GetFlowBehavior();
			if (behavior == null)
				return;
			if (behavior.ConstrainFlowOutputs && behavior.GetDefaultOutputs(this) != null)
			{
				FlowStep[] endSteps = GetStepsOfType(typeof(EndStep));
				int y = 100;
				foreach (OutcomeScenarioData behaviorOutput in behavior.GetDefaultOutputs(this))
				{
					// If the step query returns null, every output is skipped and no end step is
					// created or removed.
					if (endSteps == null)
						continue;
					FlowStep endStep = endSteps.FirstOrDefault(esw => (esw.WrappedStep as EndStep).OutcomeName == behaviorOutput.ExitPointName);
					if (endStep == null)
					{
						endStep = new FlowStep(new EndStep(behaviorOutput.ExitPointName)) { X = 600, Y = y };
						endStep.Name = behaviorOutput.ExitPointName;
						AddStep(endStep);
					}
					y += 100;
					if (behaviorOutput.OutputData == null)
					{
						(endStep.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[0];
					}
					else
					{
						(endStep.WrappedStep as EndStep).InputDataDefinitions = behaviorOutput.OutputData.Select(od => new EndStepDataDescription
						{
							CanBeNull = od.CanBeNull,
							EditorAttribute = od.EditorAttribute,
							IsArray = od.IsList,
							Name = od.Name,
							Type = od.Type
						}).ToArray();
					}
				}
				if (endSteps != null)
				{
					FlowStep[] unmatched = endSteps.Where(es => !behavior.GetDefaultOutputs(this).Any(oc => (es.WrappedStep as EndStep).OutcomeName == oc.ExitPointName)).ToArray();
					Array.ForEach(unmatched, es => RemoveStep(es));
				}
			}
		}

		/// <summary>
		/// Collects the end outcome of every end step, drops null ones, and lets the behavior
		/// produce the declared flow outputs from them.
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
				foreach (FlowStep endStep in GetStepsOfType(typeof(EndStep)))
					scenarios.Add(((EndStep)endStep.WrappedStep).FlowEndOutcomeScenario);
				return GetFlowBehavior().GetDeclaredFlowOutputs(this, scenarios.Where(os => os != null).ToArray());
			}
		}

		protected override DecisionsType FlowConstantDataType
		{
			get { return (QuameVex)typeof(FlowConstantData); }
		}

		/// <summary>
		/// Null-safe view of the annotation array; it never returns null.
		/// </summary>
		public FlowAnnotation[] Annotations
		{
			get { return annotations ?? new FlowAnnotation[0]; }
		}

		public event FlowAnnotationEventHandler FlowAnnotationAdded;
		public event FlowAnnotationEventHandler FlowAnnotationUpdated;
		public event FlowAnnotationEventHandler FlowAnnotationRemoved;

		private void OnFlowAnnotationAdded(FlowAnnotation annotation)
		{
			FlowAnnotationAdded?.Invoke(this, new FlowAnnotationEventArgs(this, annotation));
		}

		private void OnFlowAnnotationUpdated(FlowAnnotation annotation)
		{
			FlowAnnotationUpdated?.Invoke(this, new FlowAnnotationEventArgs(this, annotation));
		}

		private void OnFlowAnnotationRemoved(FlowAnnotation annotation)
		{
			FlowAnnotationRemoved?.Invoke(this, new FlowAnnotationEventArgs(this, annotation));
		}

		/// <summary>
		/// Deletions run first, then additions and updates matched by Id. An existing annotation
		/// that implements IUpdateableAnnotation is updated in place, and no update event is raised
		/// from here. Any other existing one is swapped for the new object, which moves to the end
		/// of the list. Ids in both lists are deleted and then re-added, raising removed and added
		/// events. Null entries and unknown delete ids are ignored.
		/// </summary>
		public void UpdateAnnotations(FlowAnnotation[] newOrUpdated, string[] toDelete)
		{
			List<FlowAnnotation> current = new List<FlowAnnotation>(annotations ?? new FlowAnnotation[0]);
			List<FlowAnnotation> added = new List<FlowAnnotation>();
			List<FlowAnnotation> updated = new List<FlowAnnotation>();
			List<FlowAnnotation> removed = new List<FlowAnnotation>();

			foreach (string annotationId in toDelete ?? new string[0])
			{
				FlowAnnotation existing = current.FirstOrDefault(a => a != null && a.Id == annotationId);
				if (existing != null)
				{
					existing.PropertyChanged -= OnAnnotationPropertyChanged;
					current.Remove(existing);
					removed.Add(existing);
				}
			}

			foreach (FlowAnnotation annotation in newOrUpdated ?? new FlowAnnotation[0])
			{
				if (annotation == null)
					continue;
				FlowAnnotation existing = current.FirstOrDefault(a => a != null && a.Id == annotation.Id);
				if (existing != null)
				{
					IUpdateableAnnotation updateable = existing as IUpdateableAnnotation;
					if (updateable != null)
					{
						updateable.Update(annotation);
					}
					else
					{
						existing.PropertyChanged -= OnAnnotationPropertyChanged;
						current.Remove(existing);
						current.Add(annotation);
						annotation.PropertyChanged += OnAnnotationPropertyChanged;
						updated.Add(annotation);
					}
				}
				else
				{
					current.Add(annotation);
					annotation.PropertyChanged += OnAnnotationPropertyChanged;
					added.Add(annotation);
				}
			}

			// The array is replaced before any event fires, so handlers see the final annotation
			// set; events are raised in the order removed, added, updated.
			annotations = current.ToArray();
			foreach (FlowAnnotation annotation in removed)
				OnFlowAnnotationRemoved(annotation);
			foreach (FlowAnnotation annotation in added)
				OnFlowAnnotationAdded(annotation);
			foreach (FlowAnnotation annotation in updated)
				OnFlowAnnotationUpdated(annotation);
		}

		/// <summary>
		/// Any property change on a subscribed annotation is reported as an annotation update for
		/// this flow.
		/// </summary>
		private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			FlowAnnotation annotation = sender as FlowAnnotation;
			if (annotation != null)
				OnFlowAnnotationUpdated(annotation);
		}

		/// <summary>
		/// All three caches are dropped together; this must follow any change to connections, or
		/// GetNextSteps and GetInboundConnectionsFromStep will return stale links. New dictionaries
		/// are assigned rather than the old ones emptied.
		/// </summary>
		internal void ClearCache()
		{
			cacheOfStepsFollowing = null;
			cacheOfSteps = new SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]>();
			cacheOfLinks = new SyncDictionary<FlowStep, StepConnection[]>();
		}

		/// <summary>
		/// Returns null when nothing is cached, which differs from a cached empty array.
		/// </summary>
		internal FlowStep.FlowStepPathData[] GetCachedStepsBefore(FlowStep fs)
		{
			FlowStep.FlowStepPathData[] cached = null;
			if (cacheOfSteps.TryGetValue(fs, out cached))
				return cached;
			return null;
		}

		/// <summary>
		/// A null step is ignored, and null data is stored as an empty array, so a later lookup
		/// tells computed-but-empty apart from not computed.
		/// </summary>
		internal void SetCachedStepsBefore(FlowStep fs, FlowStep.FlowStepPathData[] steps)
		{
			if (fs == null)
				return;
			cacheOfSteps[fs] = steps ?? new FlowStep.FlowStepPathData[0];
		}

		protected override string DefaultServiceMethodName
		{
			// Uses RunFlow when the flow has no name; otherwise Run followed by the name with
			// invalid language characters stripped.
			get { return Name == null ? "RunFlow" : "Run" + StringUtils.StripInvalidCharactersFromLanguageName(Name, null, null); }
		}

		SerializationFaultPolicy ISerializationFaultPolicyBehavior.GetDeserializationFaultBehavior()
		{
			// Deserialization faults are handled with the tolerant policy.
			return SerializationFaultPolicy.Tolerant;
		}

		/// <summary>
		/// Called before the flow is written, so the behavior can adjust it first.
		/// </summary>
		public void BeforeWrite()
		{
			IFlowBehavior flowBehavior = GetFlowBehavior();
			if (flowBehavior != null)
				flowBehavior.OnFlowSave(this);
		}

		protected override void OnFlowStepPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			base.OnFlowStepPropertyChanged(sender, args);
			FlowStep step = sender as FlowStep;
			// When a step's outcome list changes, outbound links from outcomes that no longer
			// exist are removed; a null outcome list removes every outbound link.
			// RemoveStepConnection clears the caches for each removal.
			if (step != null && args.PropertyName == "OutcomeScenarios")
			{
				string[] outcomeNames = step.OutcomeScenarios?.Select(o => o.ExitPointName).ToArray() ?? new string[0];
				foreach (StepConnection connection in GetOutboundConnectionsFromStep(step))
				{
					if (!outcomeNames.Contains(connection.FromOutcomeName))
						RemoveStepConnection(connection);
				}
			}
		}

		internal void OnSwimlanesChanged()
		{
		}

		/// <summary>
		/// Replaces the roots for all flows at once; null turns off the root check in
		/// IsConstantName.
		/// </summary>
		public static void SetConstantRoots(string[] roots)
		{
			constantRoots = roots;
		}

		/// <summary>
		/// True for the two reserved constants names or any exact, case-sensitive match among the
		/// roots; a null name matches neither reserved name.
		/// </summary>
		public static bool IsConstantName(string dName)
		{
			if (dName == INPUT_FLOW_CONSTANTS_NAME || dName == INPUT_FLOW_SYSTEM_CONSTANTS_NAME)
				return true;
			if (constantRoots != null && constantRoots.Contains(dName))
				return true;
			return false;
		}
	}
}

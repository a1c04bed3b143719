/*
 * Supplies the baseline IFlowBehavior answers that the flow designer and engine read: display name
 * and gallery look, which inputs, outputs and designer features appear, storage, rollback and
 * recursion policy, and empty lifecycle hooks such as OnFlowStarted and OnFlowSave. Subclasses
 * override only what differs. Several flow-specific methods just return a parameterless property
 * (ShowFlowInputData, GetDefaultOutputs, GetVisibleDesignerFeatures), so overriding the property
 * changes both. RunFlowValidation adds one warning when a behavior implementing ISyncFlowBehavior
 * governs a flow that has async steps.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Designer;
using TorveNor.Utilities.Data.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Serialization;
using TorveNor.Design.ConfigurationStorage.Identification;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Design.Designer.UIDefinition;
using System.ServiceModel;
using TorveNor;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow
{
	public class DefaultFlowBehavior : IFlowBehavior
	{
		public const string NAME = "Default Flow Behavior";

		public virtual string Name
		{
			get
			{				
				// The exact class reports the NAME constant, while a subclass that does not
				// override Name is labelled from its own class name through SplitCamelCaseString,
				// so each derived behavior gets a distinct label.
				return GetType() == typeof(DefaultFlowBehavior) ? NAME : StringUtils.SplitCamelCaseString(GetType().Name, false);
			}
		}

		public virtual string GetUserMessage(Flow f)
		{
			return null;
		}

		public virtual bool ShowStartupScreen()
		{
			// Tests the runtime type rather than a flag, so every subclass hides the startup
			// screen unless it overrides this method.
			if (GetType() != typeof(DefaultFlowBehavior))
				return false;

			return true;
		}

		public virtual string FavoritesAndRecentKey
		{
			get
			{
				return "Default";
			}
		}

		public virtual string CreateGalleryImage => "behavior icons|flow.svg";

		public virtual string CreateGalleryColor => "#008FD6";

		public virtual bool IsUserSettable
		{
			get
			{
				return true;
			}
		}

		public virtual void ProcessInputValues(Flow flow, FlowStateData data) { }

		public virtual void OnBehaviorAssigned(Flow f)
		{
			
		}

		public virtual bool ShowOrder
		{
			get
			{
				return false;
			}
		}

		public virtual string OverrideDebugUIClassName
		{
			get
			{
				return null;
			}
		}

		public virtual bool ShowFlowInputData(Flow f)
		{
			// Delegates to ShowFlowInputs, so a subclass can override the property for all flows
			// or this method per flow.
			return ShowFlowInputs;
		}

		public virtual bool ShowFlowInputs
		{
			get
			{
				return true;
			}
		}

		public virtual bool ConstrainFlowOutputs
		{
			get
			{
				return false;
			}
		}

		public virtual OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				return null;
			}
		}

		public virtual OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			// Null here means the behavior proposes no outputs; TrueFalseSequentialRule overrides
			// DefaultOutputs to supply True and False.
			return DefaultOutputs;
		}

		public virtual bool OnlySyncSteps
		{
			get
			{
				return false;
			}
		}

		public virtual ValidationIssue[] RunFlowValidation(Flow flow)
		{
			// Testing the interface on this lets subclasses such as DefaultFormBehavior and
			// SequentialRuleFlowBehavior inherit the check just by implementing ISyncFlowBehavior;
			// the issue is raised at Warning level.
			if( this is ISyncFlowBehavior && !flow.IsSync(true) )
				return new ValidationIssue[] { 
					new ValidationIssue(flow , "The behavior of this flow calls for only sync steps and this flow appears to have async steps.", null, BreakLevel.Warning)
				};

			// With no issues an empty array is returned rather than null, so callers can iterate
			// the result directly.
			return new ValidationIssue[0];
			
		}

		public virtual bool AllRuntimeParametersComeFromFlowBehavior
		{
			get
			{
				return false;
			}
		}

		public virtual int MaxRecursionLevel
		{
			get
			{
				// int.MaxValue leaves recursion depth effectively unbounded by default.
				return int.MaxValue;
			}
		}

		public virtual bool AllowFlowStorage
		{
			get
			{
				return true;
			}
		}

		public virtual bool AllowDirectServiceCall
		{
			get
			{
				return true;
			}
		}

		public virtual ClearDataOnException ClearPolicy
		{
			get
			{
				return ClearDataOnException.Yes;
			}
		}

		public virtual bool RollbackEnabled
		{
			get
			{
				return true;
			}
		}

		public virtual FlowStorageType StorageType
		{
			get
			{
				return FlowStorageType.Automatic;
			}
		}

		public virtual void OnFlowSave(Flow f) { }

		public virtual string GetUnitTestFolderId(Flow f)
		{
			return null;
		}

		public virtual bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory)
		{
			return false;
		}

		public virtual void OnFlowStarted(Flow f, AbstractFlowTrackingData data) { }

		public virtual void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, TorveNor.Design.Flow.Service.Execution.AbstractResultState result) { }

		public virtual bool IncludeInRecentResults
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the same array instance it was given.
		/// </summary>
		public virtual DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return inputData;
		}

		// Don't create a Shared Flow Service
		public virtual bool DoNotGenerateSharedService
		{
			get { return false; }
		}

		public virtual FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f)
		{
			return VisibleDesignerFeatures;
		}

		public virtual FlowDesignerFeature[] VisibleDesignerFeatures
		{
			get
			{
				// Builds a fresh array of every FlowDesignerFeature value on each access, so by
				// default no designer feature is hidden.
				return Enum.GetValues(typeof(FlowDesignerFeature)).Cast<FlowDesignerFeature>().ToArray();
			}
		}

		public virtual void OnFlowStore(PrimaryFlowTrackingData data) { }

		public virtual void OnLinkAdded(Flow flow, StepConnection connection) { }

		public virtual FlowDesignStyle GetFlowDesignStyle(Flow f)
		{
			return FlowDesignStyle.Flexible;
		}

		public virtual FlowToolboxStyle GetFlowToolboxStyle(Flow f)
		{
			return FlowToolboxStyle.Tree;
		}

	
		public virtual string Category
		{
			get
			{
				return "Advanced";
			}
		}

		public virtual void BeforeRemoveStep(Flow f, FlowStep fs) { }

		public virtual void AfterStructureChange(Flow f, FlowStep step) { }

		/// <summary>
		/// The declared-input and declared-output hooks both pass the defined arrays through
		/// unchanged.
		/// </summary>
		public virtual DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
		{
			return definedInputs;
		}

		public virtual OutcomeScenarioData[] GetDeclaredFlowOutputs(Flow f, OutcomeScenarioData[] definedOutputs)
		{
			return definedOutputs;
		}
	}
}

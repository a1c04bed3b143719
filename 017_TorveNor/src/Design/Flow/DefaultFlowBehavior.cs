/*
 * Supplies the base behavior that every flow uses unless a subclass overrides it, answering the
 * designer's and runtime's questions through virtual members that mostly return fixed defaults or
 * pass their inputs through unchanged. Several members (Name, ShowStartupScreen, GetDescription,
 * AllowDesignPattern, Category) compare the runtime type with DefaultFlowBehavior exactly, so a
 * derived behavior that does not override them gets the secondary value. The one member with real
 * work is OnFlowEnded: while debugging, it rewrites the labels of the run's ShowResultsStep steps
 * into a summary of the result, the elapsed time and the output values.
 * ElementDescriptionAttribute carries the description text placed on the class.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{	
	/// <summary>
	/// Base flow behavior; the design-pattern attribute lets other behaviors derive from this one,
	/// and each virtual member below is an extension point.
	/// </summary>
	[ElementDescription("Primary execution behavior for Fabrikam flows.")]
	[BehaviorDesignPattern(AllowDerivativeBehaviors=true)]
	public class DefaultFlowBehavior  : IFlowBehavior
	{
		public const string NAME = "Flow";
        
		/// <summary>
		/// Turns an output value into label text: null becomes an empty string, and an array puts
		/// each element on its own line with a blank line before and after, so int[] {1, 2} gives
		/// newline, "1", newline, "2", newline, newline; any other value uses ToString.
		/// </summary>
		private string ProcessOutputValue(object v)
        {
			if (v == null)
				return "";
			if (v.GetType().IsArray)
			{
				StringBuilder result = new StringBuilder();
				result.Append(Environment.NewLine);
				var arrObjs = new List<object>();
				foreach (var obj in (v as Array))
				{
					arrObjs.Add(obj);
				}
				Array.ForEach(arrObjs.ToArray(), vv => { result.Append(vv.ToString() + Environment.NewLine); });
				result.Append(Environment.NewLine);
				return result.ToString();
			}
			else
				return v.ToString();
		}
		/// <summary>
		/// A derived behavior's name comes from BehaviorHelper using its own type, so subclasses
		/// get a distinct name without overriding; only the exact base type reports NAME.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return this.GetType() != typeof(DefaultFlowBehavior) ?
					BehaviorHelper.GetBehaviorNameFromType(this.GetType()) :
					NAME;
			}
		}
		/// <summary>
		/// Defaults to Name, so overriding Name also changes this unless it is overridden
		/// separately.
		/// </summary>
		public virtual string BaseEntityName
        {
			get
            {
				return this.Name;
            }
        }
		public virtual string GetUserMessage(Flow f)
		{
			return null;
		}

		/// <summary>
		/// True only for the exact base type, so derived behaviors do not show the startup screen
		/// unless they override this.
		/// </summary>
		public virtual bool ShowStartupScreen()
		{
			return this.GetType() == typeof(DefaultFlowBehavior);
		}


		/// <summary>
		/// The long description belongs only to the exact base type; derived types get an empty
		/// string.
		/// </summary>
		public virtual string GetDescription()
		{
			return this.GetType() == typeof(DefaultFlowBehavior) ?
				"Flows are for any business process. A flow is a sequence of steps that can assign "
				+ "tasks, integrate with systems, manipulate data and more. Flows are the heart of business process "
				+ "automation in Fabrikam. If you are not sure what kind of process you need, "
				+ "you should start with a flow." : 
				"";
		}
		public virtual bool CanChangeBehavior
        {
			get
            {
				return true;
            }
        }

		public virtual bool HideServiceSettings
		{
			get
			{
				return false;
			}
		}

		public virtual bool AllowDesignPattern
		{
			get
			{
				// Only the base behavior itself offers the design pattern; subclasses return false
				// unless they override.
				return this.GetType() == typeof(DefaultFlowBehavior);
			}
		}
        

		public virtual string FavoritesAndRecentKey
		{
			get
			{
				return "Default";
			}
		}

		public virtual string CreateGalleryImage
		{
			get
			{
				return "behavior icons|flow.svg";
			}
		}

		public virtual bool IsUserSettable
        {
			get
            {
				return true;
            }
        }
		public virtual int DisplayOrder
		{
			get
			{
				return 0;
			}
		}
		public virtual void ProcessInputValues(Flow flow, FlowStateData data)
		{	}

		public virtual void OnBehaviorAssigned(Flow f)
		{	}
		public virtual bool ShowOrder
		{
			get
			{
				return false;
			}
		}
		public virtual string OverrideDebugUIClassName
		{
			get { return null; }
		}

		/// <summary>
		/// Delegates to ShowFlowInputs, so a subclass can override either the per-flow method or
		/// the flat property.
		/// </summary>
		public virtual bool ShowFlowInputData(Flow f)
		{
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
		/// <summary>
		/// Delegates to DefaultOutputs, which is null here, so by default no outputs are proposed.
		/// </summary>
		public virtual OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
			return DefaultOutputs;
        }
		public virtual bool OnlySyncSteps
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// A behavior that implements ISyncFlowBehavior but whose flow is not fully synchronous
		/// yields one warning-level issue; every other case returns an empty array rather than
		/// null.
		/// </summary>
		public virtual ValidationIssue[] RunFlowValidation(Flow flow)
		{
			if (this is ISyncFlowBehavior && !flow.IsSync(true))
				return new ValidationIssue[] { new ValidationIssue(flow, "The behavior of this flow calls for only sync steps and this flow appears to have async steps.", null, BreakLevel.Warning ) };

			return new ValidationIssue[]{};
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
				// int.MaxValue sets no practical recursion limit for the base behavior.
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

        public virtual void OnFlowSave(Flow f)
        {
			
        }
        public virtual string GetUnitTestFolderId(Flow f)
        {
			return null;
        }

        public virtual bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory)
        {
			return false;
        }

		public virtual void OnFlowStarted(Flow f, AbstractFlowTrackingData data)
		{ }

		/// <summary>
		/// Forwards to the private handler, so an override that does not call base loses the debug
		/// result labels.
		/// </summary>
		public virtual void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
		{
            ProcessFlowEnded(f, data, result);
        }

        /// <summary>
        /// Acts only while debugging: it finds the debug instance by DebuggingId, takes its
        /// ShowResultsStep steps and overwrites each step's name with a result summary, using a
        /// zero border and font size 16.
        /// </summary>
        private void ProcessFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
        {
			if (data.IsDebugging() == true)
			{
				// If the instance is not found, the null-conditional leaves this null and the loop
				// below runs over an empty array.
				FlowStep[] instance = Service.Debugging.DebugData.DebugDataStorage.FindFlowInstance(data.DebuggingId)?.GetStepsOfType(typeof(ShowResultsStep));
				try
				{
					foreach (var step in instance ?? new FlowStep[] { })
					{
						// Creates any missing settings objects before they are written to, because
						// a step may have no shape, custom shape or font settings yet.
						var setting = step.ShapeSettings ?? new FlowStepShapeSettings(step);
						setting.ShapeSettings ??= new FlowStepCustomShapeSettings();
						setting.FontAttributes ??= new FlowLabelAttributes();
						if (result is ExceptionResult)
						{
							// Elapsed time is the current time minus the tracking data's
							// StartTime, shown as a TimeSpan.
							step.Name = "Exception = " + (result as ExceptionResult)?.ExceptionMessage +
										Environment.NewLine +
										"Time = " + DateTime.Now.Subtract(data.StartTime);
							setting.ShapeSettings.BorderWidth = 0;
							setting.FontAttributes.FontSize = 16;
							step.ShapeSettings = setting;
						}
						else
						{
							var otherConstants = new List<string>();
							//We have to know if this is a lookup list because this behavior gets assigned as a default behavior sometimes but flow behavior based things utilizing OnFlowEnded are
							//not served well by that fact. We now have a specific limit to scenarios where it will be abandoned.
							if (f.GetFlowBehavior() is not LookupListFlowBehavior)
                            {
								// When this flow's behavior is not LookupListFlowBehavior, the
								// lookup-list constant names are collected and hidden from the
								// label; for lookup-list flows the list stays empty and nothing
								// extra is filtered.
								otherConstants = LookupListFlowBehavior.GetConstantDefinitions()?.Select(dd => dd.Name).ToList();
							}
							// Label shows the first result's path and the elapsed time, then one
							// "name = value" line per output of that first result, skipping flow
							// constants, the test bookkeeping names and the lookup-list constants
							// collected above.
							step.Name = "Result = " + (result as CompletedResult)?.Results?.FirstOrDefault()?.ResultPath +
										Environment.NewLine +
										"Time = " + DateTime.Now.Subtract(data.StartTime) +
										Environment.NewLine +
				                        Environment.NewLine +
										string.Join(Environment.NewLine, (result as CompletedResult).Results
				                                    ?.FirstOrDefault()?.ResultData.Where(rr => !Flow.IsConstantName(rr.Name) &&
																				  rr.Name != "Test Name" && rr.Name != "Test Result Evaluation Rule" && rr.Name != "__VOLUNTEER_TO_RUN_STEP_LIST__" &&
				                       !otherConstants.Any(constName => constName == rr.Name))
				                                    .Select(rd => rd.Name + " = " + ProcessOutputValue(rd.OutputValue)).ToArray());
							setting.ShapeSettings.BorderWidth = 0;
							setting.FontAttributes.FontSize = 16;
							step.ShapeSettings = setting;
						}
					}
				}
				catch (Exception e)
				{
					// Any exception while building the labels is caught here, and each step's
					// label becomes the exception message plus any inner message, with the same
					// styling.
					foreach (var step in instance ?? new FlowStep[] { })
					{
						var setting = step.ShapeSettings ?? new FlowStepShapeSettings(step);
						setting.FontAttributes ??= new FlowLabelAttributes();
						setting.ShapeSettings ??= new FlowStepCustomShapeSettings();
						step.Name = "Could not set result: " + e.Message + "  " + e.InnerException?.Message;
						setting.ShapeSettings.BorderWidth = 0;
						setting.FontAttributes.FontSize = 16;
						step.ShapeSettings = setting;
					}
				}
			}
		}
		public virtual bool IncludeInRecentResults
		{
			get
			{
				return true;
			}
		}


		public virtual DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return inputData;
		}
		public virtual bool DoNotGenerateSharedService
		{
			get
			{
				return false;
			}
		}

		public virtual FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f)
		{
			return VisibleDesignerFeatures;
		}
		public virtual FlowDesignerFeature[] VisibleDesignerFeatures
		{
			get
			{
				// Returns every value of FlowDesignerFeature, so the base behavior hides no
				// designer feature.
				return Enum.GetValues(typeof(FlowDesignerFeature)).Cast<FlowDesignerFeature>().ToArray();
			}
		}

		public virtual void OnFlowStore(PrimaryFlowTrackingData data)
		{

		}

		public virtual void OnLinkAdded(Flow flow, StepConnection connection)
		{ }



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
				// Only the exact base type is listed under "Default"; every derived behavior falls
				// under "Advanced" unless it overrides this.
				return this.GetType() == typeof(DefaultFlowBehavior) ?
					"Default" :
					"Advanced";
			}
		}

		public virtual void BeforeRemoveStep(Flow f, FlowStep fs)
		{ }

		public virtual void AfterStructureChange(Flow f, FlowStep step)
		{ }

		public virtual void AfterLinkRemoved(FlowStep from, String fromPath, FlowStep to)
		{ }

		public virtual DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
		{
			return definedInputs;
		}

		public virtual OutcomeScenarioData[] GetDeclaredFlowOutputs(Flow f, OutcomeScenarioData[] definedOutputs)
		{
			return definedOutputs;
		}

        /// <summary>
        /// Passes the proposed result through unchanged; subclasses can replace or edit it at flow
        /// end.
        /// </summary>
        public virtual ResultData ProcessFlowEnd(Flow f, ResultData proposedResult)
        {
			return proposedResult;
        }

		public virtual string FlowDesignerCustomCss
        {
			get
            {
				return string.Empty;
            }
        }

		public virtual bool HideFlowOutput
		{
			get
			{
				return false;
			}
		}

        public virtual void FlowLoaded(Flow flow)
        {}
		/// <summary>
		/// Some behaviors want to ensure certain steps are placed in the flow.
		/// </summary>
        public virtual void AfterStepAdded(Flow flow, FlowStep step)
		{}

        public virtual string GetStepCatalogTitle(Flow f)
        {
			return null;
        }

        public virtual string GetStepCatalogSearchWatermark(Flow f)
        {
			return null;
        }

		public virtual string CreateGalleryColor => "#008FD6";
    }

	/// <summary>
	/// Holds a fixed description string supplied at the point of use, read back through
	/// Description.
	/// </summary>
	public class ElementDescriptionAttribute : Attribute
	{
		private string description;
		public ElementDescriptionAttribute(string description)
		{
			this.description = description;
		}
		public string Description { get { return description; } }
	}
}

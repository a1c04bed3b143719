/*
 * Acts as the terminal step of a flow: it holds an outcome name and a list of data descriptions,
 * and when run it returns a ResultData carrying that name plus the input values picked out by
 * those descriptions. The private inputData array is the single store; InputDataDefinitions,
 * DataDefinitions and InputData are converted views over it, and writing the definitions can also
 * rewrite the owning flow step's input mappings. Validation checks that no other end step in the
 * flow has the same outcome name and, when the flow has a behavior, compares this step's outputs
 * against the behavior's default outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.StepImplementations
{
	[EmbeddedElement]
	[ShapeImageAndColorProvider(null, "flow step images|stop.svg")]
	[Writable]
	[ValidationRules]
	[AutoRegisterStep("End Step", "Flow Management")]
	public class EndStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IFlowAwareValidationStep, IAddedToFlow
	{
		/// <summary>
		/// Backing store for every data view below; it may be null, and its entries may lack a name
		/// or type, which InputData filters out.
		/// </summary>
		[WritableValue]
		private DataDescription[] inputData;
		[WritableValue]
		private string outcomeName;

		public EndStep()
		{
			this.InputDataDefinitions = new EndStepDataDescription[0];
			// Resets the field after the setter call above, so a new step starts with no stored
			// data at all rather than an empty array.
			this.inputData = null;
		}

		/// <summary>
		/// Assigns the field directly, so no flow step renaming or change notification happens
		/// here.
		/// </summary>
		public EndStep(string outcomeName) : this()
		{
			this.outcomeName = outcomeName;
		}

		[LinkArrayEditor]
		[PropertyClassification(1, "Data", "Output")]
		[PropertyHiddenByValue("IsSilverlightPortal", false, true)]
		public EndStepDataDescription[] InputDataDefinitions
		{
			get
			{
				// Builds fresh copies on every read with FlowDataName empty, so editing a returned
				// element does not change the stored data.
				if (this.inputData == null)
					return new EndStepDataDescription[0];
				else
					return (from d in this.inputData
							select new EndStepDataDescription()
							{
								Name = d.Name,
								CanBeNull = d.CanBeNull,
								IsArray = d.IsList,
								Type = d.Type,
								FlowDataName = string.Empty,
								Step = this,
								EditorAttribute = d.EditorAttribute
							}).ToArray<EndStepDataDescription>();
			}
			set
			{
				if (value == null)
				{
					this.inputData = null;
				}
				else
				{
					// IsArray on the editor side maps to IsList on the stored side.
					DataDescription[] data = (from d in value
											  select new DataDescription()
											  {
												  Name = d.Name,
												  CanBeNull = d.CanBeNull,
												  IsList = d.IsArray,
												  Type = d.Type,
												  EditorAttribute = d.EditorAttribute
											  }).ToArray<DataDescription>();

					// If this value has not changed return
					if (this.inputData.AreEqual(data, DataDescription.FullEqual))
					{
						return;
					}

					this.inputData = data;
					
					OnPropertyChanged("InputDataDefinitions");
					if (this.FlowStep != null)
					{
						// A missing mapping array is treated as empty so existing mappings can be
						// merged.
						List<IInputMapping> mappings = new List<IInputMapping>(this.FlowStep.InputMapping ?? new IInputMapping[0]);
						bool hasChanges = false;
						// Each description with a FlowDataName replaces any mapping for the same
						// input name, and any null mappings are dropped along the way; for
						// example, "Total" with FlowDataName "Order.Total" removes the old "Total"
						// mapping and adds a select mapping to "Order.Total".
						foreach (EndStepDataDescription data1 in value)
						{
							if (data1 == null || string.IsNullOrEmpty(data1.FlowDataName))
							{
								continue;
							}

							IInputMapping newMapping = new SelectValueInputMapping()
							{
								InputDataName = data1.Name,
								DataPath = data1.FlowDataName
							};

							mappings.RemoveAll(m => m == null || m.InputDataName == data1.Name);
							mappings.Add(newMapping);
							hasChanges = true;
						}
						

						// The mapping array is written back only when at least one description
						// carried a FlowDataName.
						if(hasChanges)
						    this.FlowStep.InputMapping = mappings.ToArray();
					}
					OnPropertyChanged("InputData");
				}
			}
		}

		[PropertyClassification(new string[]
		{
			"Data"
		}, "Output", 1)]
		[DataDefinitionsEditor]
		[PropertyHiddenByValue("IsSilverlightPortal", true, true)]
		public PlaceholderData[] DataDefinitions
		{
			get
			{
				return (from dd in (this.InputDataDefinitions ?? new EndStepDataDescription[0])
						where dd != null
						select new PlaceholderData
						{
							DataName = dd.Name,
							DataType = dd.Type,
							CanBeNull = dd.CanBeNull,
							IsArray = dd.IsArray,
							EditorAttribute = dd.EditorAttribute
						}).ToArray<PlaceholderData>();
			}
			set
			{
				// Null entries are dropped, and FlowDataName is empty, so this path never changes
				// input mappings.
				EndStepDataDescription[] data = (from pd in value ?? new PlaceholderData[0]
											   where pd != null
											   select new EndStepDataDescription()
											   {
												Name = pd.DataName,
												Type = pd.DataType,
												CanBeNull = pd.CanBeNull,
												IsArray = pd.IsArray,
									            EditorAttribute = pd.EditorAttribute,
									            FlowDataName = string.Empty,
									            Step = this
											   }) .ToArray<EndStepDataDescription>();

				this.InputDataDefinitions = data;
				OnPropertyChanged("DataDefinitions");
			}
		}

		[EmptyStringRule(BreakLevel.Fatal)]
		[PropertyClassification(0, "Data", new string[]
		{
			"Name"
		})]
		public string OutcomeName
		{
			get
			{
				return this.outcomeName;
			}
			set
			{
				// Unchanged values return early, so no rename or notification happens.
				if (this.outcomeName == value) return;
				this.outcomeName = value;
				if (this.Flow != null && this.FlowStep != null)
				{
					AbstractFlowStep[] endSteps = this.Flow.GetStepsOfType(typeof(EndStep));
					// The flow step is renamed only when the flow holds more than one end step; a
					// lone end step keeps its name.
					if (endSteps != null && endSteps.Length > 1)
					{
						if (string.IsNullOrEmpty(this.outcomeName))
						{
							this.FlowStep.Name = "[Outcome Not Set]";
						}
						else
						{
							this.FlowStep.Name = this.outcomeName;
						}
					}
				}
				OnPropertyChanged("OutcomeName");
			}
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// Always empty; the outcome this step ends with is exposed through
				// FlowEndOutcomeScenario instead.
				return new OutcomeScenarioData[]
				{
				};
			}
		}

		[PropertyHidden()]
		internal OutcomeScenarioData FlowEndOutcomeScenario
		{
			get
			{
				// With no outcome name there is no scenario to report.
				if (string.IsNullOrEmpty(this.outcomeName))
					return null;
				else
					return new OutcomeScenarioData(this.outcomeName, this.InputData);
			}
		}

		public virtual void AddedToFlow()
		{
			if (this.Flow != null && this.FlowStep != null)
			{
				AbstractFlowStep[] steps = this.Flow.GetStepsOfType(typeof(EndStep));
				
				// Goes through the OutcomeName property so change notification fires; since this
				// is the only end step, no rename happens.
				bool shouldDefaultOutcomeName = !System.Linq.Enumerable.Any<AbstractFlowStep>(steps, fs => fs != this.FlowStep); //there are no other end steps
				if (shouldDefaultOutcomeName)
					this.OutcomeName = "Done";
			}
		}

		public virtual void RemovedFromFlow()
		{
			
		}

		public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			foreach (ValidationIssue flowStepValidationIssue in flowStepValidationIssues)
			{
				// Name validation issues from the flow step are dropped; all others pass through.
				if (flowStepValidationIssue.Reason != AbstractFlowStep.NAME_VALIDATION_REASON)
				{
					issues.Add(flowStepValidationIssue);
				}
			}

			if (!string.IsNullOrEmpty(this.outcomeName) && this.Flow != null && this.FlowStep != null)
			{
				foreach (AbstractFlowStep end in this.Flow.GetStepsOfType(typeof(EndStep)))

				{
					if (end != this.FlowStep)
					{
						// Only the first duplicate adds an issue, because the loop breaks after
						// it.
						if (end.GetStep<EndStep>().OutcomeName == this.outcomeName)
						{
							issues.Add(new ValidationIssue(this, "Outcome name [" + this.outcomeName + "] is duplicated"));
							break;
						}
					}
				}
			}

			if (this.Flow != null)
			{
				IFlowBehavior behavior = this.Flow.GetFlowBehavior();
				if (behavior != null && behavior.ConstrainFlowOutputs) issues.AddRange(this.GetFlowBehaviorValidationIssues());
				if (behavior != null)
				{
					ValidationIssue[] flowValidation = behavior.RunFlowValidation(this.Flow);
					if (flowValidation != null)
					{
						issues.AddRange(flowValidation);
					}
				}
			}
			return issues.ToArray();
		}

		public ValidationIssue[] GetFlowBehaviorValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// The outcome is matched by ExitPointName; then the counts must agree and each
			// expected output must equal some entry of InputData. For example, expected [A, B]
			// against [A, C] has equal counts but B has no match, giving one issue for B.
			OutcomeScenarioData[] outcomes = this.Flow.GetFlowBehavior().GetDefaultOutputs(this.Flow);
			if (outcomes != null)
			{
				OutcomeScenarioData currentOutcomeData = outcomes.FirstOrDefault(outcome => outcome.ExitPointName == this.OutcomeName);
				if (currentOutcomeData == null)
					issues.Add(new ValidationIssue(this, "Outcome name [" + this.outcomeName + "] is not valid for this Flow"));
				else if (currentOutcomeData.OutputData != null)
				{
					// Compares against the filtered InputData, so unnamed or untyped entries do
					// not count.
					if (this.InputData.Length != currentOutcomeData.OutputData.Length)
					{
						issues.Add(new ValidationIssue(this, "Outcome name [" + this.outcomeName + "] does not have valid outputs"));
					}
					else
					{
						foreach (DataDescription validOutcome in currentOutcomeData.OutputData)
						{
							bool match = false;
							foreach (DataDescription outcome in this.InputData)
							{
								if (outcome.Equals(validOutcome))
								{
									match = true;
									break;
								}
							}
							if (!match)
								issues.Add(new ValidationIssue(this, "[" + validOutcome.Name + "] does not match the valid outputs"));
						}
					}
				}
			}
			return issues.ToArray();
		}

		[PropertyHidden()]
		public DataDescription[] InputData
		{
			get
			{
				// Keeps only entries with a non-empty name and a type.
				return (from d in (this.inputData ?? new DataDescription[0])
					   where !string.IsNullOrEmpty(d.Name) && d.Type != null
					   select d).ToArray<DataDescription>();
			}
		}

		/// <summary>
		/// The input data as stored, without the filtering of InputData.
		/// </summary>
		public DataDescription[] GetStoredInputData()
		{
			// May return null, unlike InputData.
			return this.inputData;
		}

		internal void SetInputData(DataDescription[] data)
		{
			// Replaces the store without change notification or mapping updates.
			this.inputData = data;
		}

		public ResultData Run(StepStartData rawInputData)
		{
			Dictionary<string, object> objs = new Dictionary<string, object>();
			IDictionary<string, object> rawData = ((rawInputData.Data == null) ? new Dictionary<string, object>() : rawInputData.Data);
			// Each described name gets the raw value or null, and raw keys with no description are
			// ignored; for inputs X and Y with raw data {X: 1, Z: 2}, the result holds {X: 1, Y:
			// null}.
			DataDescription[] inputData = this.InputData;
			if (inputData != null && inputData.Length != 0)
			{
				foreach (DataDescription data in inputData)
				{
					if (rawData.ContainsKey(data.Name))
					{
						objs[data.Name] = rawData[data.Name];
					}
					else
					{
						objs[data.Name] = null;
					}
				}
			}

			// The outcome name is passed as stored, which may be null or empty.
			return new ResultData(this.outcomeName, objs);
		}

		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// Each definition's issues are reported with an "Invalid Flow Outcome." prefix on the
			// reason.
			foreach (IValidationSource ds in this.InputDataDefinitions ?? new EndStepDataDescription[0])
			{
				issues.AddRange(from issue in (ds.GetValidationIssues() ?? new ValidationIssue[0]) select new ValidationIssue("Invalid Flow Outcome. " + issue.Reason));
			}
			return issues.ToArray();
		}
	}
}

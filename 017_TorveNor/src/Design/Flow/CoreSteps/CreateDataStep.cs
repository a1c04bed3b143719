/*
 * Declares named, typed data values that enter as inputs and leave unchanged on the single "Done"
 * path. DataDefinitions drives InputData, the default constant mappings and the outcome, so its
 * setter refreshes all of them. Run fills in a new instance where a value is missing but must not
 * be null or is a list. The HTML editor is given a registered, filtered context that removes
 * itself once editing ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
	/// <summary>
	/// Declares data values; each one comes in as an input and goes out on the "Done" path, with
	/// missing non-nullable values and lists given a new instance.
	/// </summary>
	[Writable]
	[ValidationRules]
	public class CreateDataStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor, IValidationSource
	{
		/// <summary>
		/// Starts empty so InputData and Run have definitions to enumerate on a new step.
		/// </summary>
		[WritableValue]
		private PlaceholderData[] data = new PlaceholderData[0];

		[DataDefinitionsEditor(EditInputsType.Additional)]
		[PropertyClassification(0, "Data", new string[] { "Data" })]
		public PlaceholderData[] DataDefinitions
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
				OnPropertyChanged("DataDefinitions");
				// InputData and OutcomeScenarios are derived from the definitions, so they are
				// refreshed with them.
				OnPropertyChanged("InputData");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[LinkArrayEditor]
		[PropertyClassification("Data Values")]
		public DataDescription[] InputData
		{
			get
			{
				// Rows with no name or no type are left out until they are filled in.
				return DataDefinitions.Where(input => !string.IsNullOrEmpty(input.DataName) && input.DataType != null).Select(input => input.ToDataDescription()).ToArray();
			}
		}

		public IInputMapping[] DefaultInputs
		{
			get
			{
				// Each declared value starts as a constant input of the same name.
				return InputData.Select(item => new ConstantInputMapping { InputDataName = item.Name }).Cast<IInputMapping>().ToArray();
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", this.InputData)
				};
			}
		}

		[PropertyHidden]
		public string DefaultEditorClass
		{
			get
			{
				return "Welnotec.Designers.Flows.Editors.CreateDataStepDefaultEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
			}
		}

		public DataPair[] GetDefaultEditorData()
		{
			return null;
		}

		[PropertyHidden]
		public string DefaultHtmlEditorClass
		{
			get
			{
				return "$DP.Designers.Flows.ContextBasedStepDefaultEditor";
			}
		}

		public DataPair[] GetDefaultHtmlEditorData()
		{
			// The HTML editor gets a context limited to the "Data Definitions" branch of the step.
			string context = FlowEditService.Instance.GetEditContextForStep(UserContextHolder.GetCurrent(), Flow.EditSessionId, FlowStep.Id, false);
			FilteredContextProvider defaultDataContext = new FilteredContextProvider((cp, path) =>
			{
				if (path != null && path.Length > 0 && path[0] == "Data Definitions")
					return true;
				return false;
			}, ContextProviderRegistration.Get(context, true, true), false);
			// The filtered context is registered here and removed by OnProviderAfterEditComplete,
			// so one registration lasts for one edit.
			String defaultDataContextId = ContextProviderRegistration.RegisterContext(defaultDataContext);
			defaultDataContext.AfterEditComplete += OnProviderAfterEditComplete;

			return new DataPair[] {
				new DataPair("ContextId", defaultDataContextId),
			};
		}

		private void OnProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			if (sender == null)
				return;
			// The handler detaches itself first, so it runs once per provider. A blank ContextID
			// leaves nothing to unregister.
			sender.AfterEditComplete -= OnProviderAfterEditComplete;

			if (!string.IsNullOrWhiteSpace(sender.ContextID))
				ContextProviderRegistration.UnregisterProvider(sender.ContextID);
		}

		public virtual ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// One fatal issue per name declared more than once.
			foreach (var group in InputData.GroupBy(x => x.Name).Where(g => g.Count() > 1))
			{
				// Example: "Total" declared twice gives "Total is declared 2 times".
				issues.Add(new ValidationIssue(this, string.Format("{0} is declared {1} times", group.Key, group.Count()), "", BreakLevel.Fatal, "DataDefinitions"));
			}
			return issues.ToArray();
		}

		public virtual ResultData Run(StepStartData data)
		{
			List<DataPair> createdData = new List<DataPair>();
			foreach (PlaceholderData placeholderData in DataDefinitions)
			{
				if (!string.IsNullOrWhiteSpace(placeholderData.DataName) && placeholderData.DataType != null)
				{
					object dataValue = data.Data[placeholderData.DataName];
					// A missing value gets a new instance when null is not allowed, and lists are
					// never left null.
					if (dataValue == null && (!placeholderData.CanBeNull || placeholderData.IsArray))
						dataValue = TorveNor.Utilities.Data.DataUtilities.CreateInstance(placeholderData.DataType, placeholderData.IsArray);
					// A null value still allowed to be null is left out of the result instead of
					// being output as null.
					if (dataValue != null)
						createdData.Add(new DataPair(placeholderData.DataName, dataValue));
				}
			}
			return new ResultData("Done", createdData.ToArray());
		}
	}
}

/*
 * Flow step that copies the value of each declared data definition from its input into the flow
 * output data kept by the top flow tracking data of the current engine. It then finishes with the
 * single outcome Done.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Xml;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[Writable]
	[AutoRegisterStep("Set Flow Output Values", "Flow Management")]
	public class SetFlowOutputValues : CreateDataStep
	{
		public override ResultData Run(StepStartData data)
		{
			foreach (var placeholder in this.DataDefinitions)
			{
				// Definitions with a blank name or without a type are skipped.
				if (!string.IsNullOrWhiteSpace(placeholder.DataName) && placeholder.DataType != null)
				{
					object val = data.Data[placeholder.DataName];
					if (val == null)
					{
						// A null value is replaced by a new instance when the definition disallows
						// null or is an array. A nullable, non-array definition with a null input
						// stays null and is not written.
						if (placeholder.CanBeNull == false || placeholder.IsArray == true)
							val = TorveNor.Utilities.Data.DataUtilities.CreateInstance (placeholder.DataType, placeholder.IsArray);
					}
						
					// Only non-null values are written, keyed by the definition's data name.
					if (val != null)
						FlowEngine.CurrentEngine.GetTopFlowTrackingData().SetFlowOutputData(placeholder.DataName, val);
				}
			}

			// This name matches the only outcome that OutcomeScenarios declares.
			return new ResultData("Done");
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] 
				{
					new OutcomeScenarioData("Done")
				};
			}
		}
	}
}

/*
 * Sets up a report row color flow. Each run receives the entity id, entity type and page context
 * id as extra string inputs. It ends in a Done outcome that carries a ColorDetails value named
 * ColorFlow. Outputs are constrained, flow input data is shown, and runs stay out of recent
 * results.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    public class ReportColorFlowBehavior : DefaultFlowBehavior
	{
		public override string Name => "Report Row Color Flow";

		public override string Category => "For Reports/Pages";

		public override bool ConstrainFlowOutputs => true;

		public override bool IncludeInRecentResults => false;

		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				var output1 = new OutcomeScenarioData("Done", new DataDescription[]
				{
					new DataDescription(typeof(ColorDetails), "ColorFlow")
				});

				return new OutcomeScenarioData[]
				{
					output1
				};
			}
		}

		public override bool ShowFlowInputData(Flow f)
		{
			return true;
		}

		/// <summary>
		/// Appends the three string inputs after the caller's own, so an empty inputData yields
		/// just these three.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			DataDescription[] ret = inputData.ToList().Concat(new DataDescription[]
			{
				new DataDescription(typeof(String), "EntityId"),
				new DataDescription(typeof(String), "EntityType"),
				new DataDescription(typeof(String), "PageContextId"),
			}).ToArray();
			return ret;
		}

		public override string CreateGalleryImage => "behavior icons|report-row-color.svg";

		public override string GetDescription()
		{
			return "Allows you to define complex logic in order to apply different colors to rows in your report.";
		}
	}
}

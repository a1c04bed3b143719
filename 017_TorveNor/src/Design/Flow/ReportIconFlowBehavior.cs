/*
 * Sets up a report row icon flow. Runs receive the row's entity id and entity type as string
 * inputs. They end in a Done outcome carrying an ImageInfo named Icon. Outputs are constrained and
 * runs stay out of recent results.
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
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow
{
    public class ReportIconFlowBehavior : DefaultFlowBehavior
	{
		public override string Name => "Report Row Icon Flow";

		public override string Category => "For Reports/Pages";

		public override bool ConstrainFlowOutputs => true;

		public override bool IncludeInRecentResults => false;

		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				// Done is the only outcome declared, and it carries the chosen icon as an
				// ImageInfo named Icon.
				var output1 = new OutcomeScenarioData("Done", new DataDescription[]
				{
					new DataDescription(typeof(ImageInfo), "Icon")
				});

				return new OutcomeScenarioData[]
				{
					output1
				};
			}
		}

		/// <summary>
		/// Unlike the row color behavior, no PageContextId input is added here.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			DataDescription[] ret = inputData.ToList().Concat(new DataDescription[]
			{
				new DataDescription(typeof(String), "EntityId"),
				new DataDescription(typeof(String), "EntityType"),
			}).ToArray();
			return ret;
		}

		public override string CreateGalleryImage => "behavior icons|report-row-icon.svg";

		public override string GetDescription()
		{
			return "Allows you to define complex logic in order to apply different icons to rows in your report.";
		}
	}
}

/*
 * Sets up a report column change flow. Its runs receive the entity id, entity type name, previous
 * category, new category and page context id as string inputs. Outputs are constrained and runs
 * stay out of recent results.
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
    /// <summary>
    /// DefaultOutputs is not overridden here, so the outcomes come from DefaultFlowBehavior.
    /// </summary>
    public class ReportColumnChangeFlowBehavior : DefaultFlowBehavior
	{
		public override string Name => "Report Column Change Flow";		

		public override string Category => "For Reports/Pages";

		public override bool ConstrainFlowOutputs => true;

		public override bool IncludeInRecentResults => false;

		public override string GetDescription()
		{
			return null;
		}

		/// <summary>
		/// The five inputs go after the caller's own, in the order listed.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			DataDescription[] ret = inputData.ToList().Concat(new DataDescription[]
			{
				new DataDescription(typeof(String), "EntityId"),
				new DataDescription(typeof(String), "EntityTypeName"),
				new DataDescription(typeof(String), "PreviousCategory"),
				new DataDescription(typeof(String), "NewCategory"),
				new DataDescription(typeof(String), "PageContextId"),
			}).ToArray();
			return ret;
		}

		public override string CreateGalleryImage => "behavior icons|report-row-icon.svg";
	}
}

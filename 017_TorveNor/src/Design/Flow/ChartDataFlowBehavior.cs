/*
 * Sets up a flow behavior for charts on a Dashboard on top of the default behavior: it fixes the
 * name, description and favorites key, blocks switching to another behavior, and constrains flow
 * outputs to one "Done" outcome that carries chart render data.
 */
using TorveNor.Design.Charts;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Flow behavior optimized for providing data and parameters for a chart on a Dashboard.
	/// </summary>
	public class ChartDataFlowBehavior : DefaultFlowBehavior
	{
		/// <inheritdoc />
		public override string Name
		{
			get { return "Chart Data Flow"; }
		}

		/// <inheritdoc />
		public override bool CanChangeBehavior
		{
			get { return false;	}
		}

		/// <inheritdoc />
		public override string FavoritesAndRecentKey
		{
			get { return "Chart Data"; }
		}

		/// <inheritdoc />
		public override string GetDescription()
		{
			return "A flow which provides data for rendering a chart, and inputs for controlling that data.";
		}

		/// <inheritdoc />
		public override bool ConstrainFlowOutputs { get { return true; } }

		/// <inheritdoc />
		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				// A new array is built on every read, so no caller shares or changes one instance;
				// the outcome's DataDescription passes true as its third argument.
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(ChartRenderData), "Chart Data", true) })
				};
			}
		}

		/// <inheritdoc />
		public override ValidationIssue[] RunFlowValidation(Flow flow)
		{
			// No checks are added here, so the issues are only those that the default behavior
			// reports.
			var issues = base.RunFlowValidation(flow);
			return issues;
		}
	}
}

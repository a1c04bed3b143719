using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Behaviour for flows that build several tiles for a page; the same inputs as a single tile
	/// flow, with a list of tiles as the output.
	/// </summary>
	public class TilesReturnFlowBehavior : TileReturnFlowBehavior
	{
		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(TileReturn), "Tiles", true) }) };
			}
		}
	}
}

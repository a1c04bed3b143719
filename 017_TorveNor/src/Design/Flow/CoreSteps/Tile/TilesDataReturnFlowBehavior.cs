/*
 * Flow behavior for flows that return several tiles, declaring one "Done" output whose TileData
 * description is built with the extra true argument, and open for users to choose.
 */
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Tile
{
    public class TilesDataReturnFlowBehavior : TilesReturnFlowBehavior
    {
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(TileData), "TileData", true) }) };
            }
        }
        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }
    }
}

using System.Collections.Generic;
using NorbeTix.UI.Core;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page.Tiles
{
    /// <summary>
    /// Simple tiles for pages: the tiles come from a flow with the tiles data return behaviour,
    /// which returns a list of TileData.
    /// </summary>
    public class TilesPagePart : TilesPart, IConfigurableComponent
    {
        /// <summary>
        /// Only flows registered with the tiles data behaviour can be picked.
        /// </summary>
        [WritableValue]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow },
            BehaviorTypeName = "TorveNor.Design.Flow.CoreSteps.Tile.TilesDataReturnFlowBehavior")]
        [RequiredProperty("Please select the flow")]
        [PropertyClassification(0, "Flow", new string[] { "Common Properties" })]
        public override string FlowId
        {
            get { return base.FlowId; }
            set { base.FlowId = value; }
        }

        /// <summary>
        /// Tiles dropped from the toolbox bring their flow under "tileflowid"; a missing key clears
        /// the flow selection.
        /// </summary>
        void IConfigurableComponent.Configure(Dictionary<string, object> data)
        {
            this.FlowId = data.ContainsKey("tileflowid") ? (string)data["tileflowid"] : null;
        }
    }
}

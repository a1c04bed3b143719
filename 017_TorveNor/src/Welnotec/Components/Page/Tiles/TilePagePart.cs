using System.Collections.Generic;
using NorbeTix.UI.Core;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page.Tiles
{
    /// <summary>
    /// Simple tile for pages: its content comes from a flow with the tile data return behaviour,
    /// which returns one TileData.
    /// </summary>
    public class TilePagePart : TilePart, IConfigurableComponent
    {
        /// <summary>
        /// Only flows registered with the tile data behaviour can be picked.
        /// </summary>
        [WritableValue]
        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName =
            "TorveNor.Design.Flow.CoreSteps.Tile.TileDataReturnFlowBehavior")]
        [RequiredProperty("Please select the flow")]
        [PropertyClassification(0, "Flow", "Common Properties")]
        public override string FlowId
        {
            get { return base.FlowId; }
            set { base.FlowId = value; }
        }

        /// <summary>
        /// A tile dropped from the toolbox brings its flow under "tileflowid"; a missing key clears
        /// the flow selection.
        /// </summary>
        void IConfigurableComponent.Configure(Dictionary<string, object> data)
        {
            this.FlowId = data.ContainsKey("tileflowid") ? (string)data["tileflowid"] : null;
        }
    }
}

/*
 * Carries a flow step id and a highlight flag on top of what AbstractTileReturn provides, as a
 * writable data-contract object.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    [DataContract]
    [Writable]
    public class TileFlowStepReturn : AbstractTileReturn
    {
        [DataMember]
        [WritableValue]
        public bool Highlighted { get; set; }

        [DataMember]
        [WritableValue]
        public string StepId { get; set; }
    }
}

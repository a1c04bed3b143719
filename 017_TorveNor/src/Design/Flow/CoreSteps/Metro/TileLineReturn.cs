/*
 * Describes a line between two ends for storage and serialization. Each end is identified by a
 * metric id and a step id. The line also has an optional width, a color, a dash pattern, and
 * bubble text with a bubble color. All members are plain auto-properties, so nothing here checks
 * that the ids refer to anything.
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
    public class TileLineReturn : AbstractTileReturn
    {
        [DataMember]
        [WritableValue]
        public bool Highlighted { get; set; } 
        [DataMember]
        [WritableValue]
        public string FromMetricId { get; set; } 
        [DataMember]
        [WritableValue]
        public string ToMetricId { get; set; } 
        [DataMember]
        [WritableValue]
        public string FromStepId { get; set; } 
        [DataMember]
        [WritableValue]
        public string ToStepId { get; set; } 
        /// <summary>
        /// Nullable, so an unset width stays distinct from a width of zero.
        /// </summary>
        [DataMember]
        [WritableValue]
        public int? LineWidth { get; set; } 
        [DataMember]
        [WritableValue]
        public DesignerColor LineColor { get; set; } 
        [DataMember]
        [WritableValue]
        public int[] DashPattern { get; set; } 
        [DataMember]
        [WritableValue]
        public string LineBubbleText { get; set; } 
        [DataMember]
        [WritableValue]
        public DesignerColor LineBubbleColor { get; set; } 
    }
}

/*
 * Data contract for one drop-down option, holding its display label, its submitted value and
 * whether it starts selected.
 */
using System.Runtime.Serialization;

namespace Decisions.FlowSets
{
    [DataContract]
    public class DropDownItem
    {
        [DataMember]
        public string label { get; set; }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public bool isSelected { get; set; }
    }
}

/*
 * Data-contract hint that adds three serialized strings: action name, category and sub-category.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Portal
{
    [DataContract]
    public class ActionBarActionHintData : AbstractHintData
    {
        [DataMember]
        public string ActionName { get; set; }
        [DataMember]
        public string ActionCategory { get; set; }
        [DataMember]
        public string ActionSubCategory { get; set; }
    }
}

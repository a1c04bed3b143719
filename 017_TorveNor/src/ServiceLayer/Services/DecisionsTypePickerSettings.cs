/*
 * Picker settings that add, on top of the inherited entity picker settings, a serialized array of
 * DataPair entries describing selectable type nodes.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [DataContract]
    public class DecisionsTypePickerSettings : EntityPickerSettings
    {
        [DataMember]
        public DataPair[] TypeNodesInfo { get; set; }
    }
}

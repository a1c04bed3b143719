/*
 * Holds the settings edited for a flow step that opens a URL, and whether it opens in a new
 * window.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Edit
{
    [DataContract]
    public class OpenUrlEditorInformation : FlowStepEditorInformation
    {
        [DataMember]
        public string URL { get; set; }

        [DataMember]
        public bool InNewWindow { get; set; }
    }
}

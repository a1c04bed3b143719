using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Editor information set to the editor for opening a url from the flow
    /// </summary>
    [DataContract]
    public class OpenUrlEditorInformation : FlowStepEditorInformation
    {
        /// <summary>
        /// The url to open
        /// </summary>
        [DataMember]
        public string URL { get; set; }

        /// <summary>
        /// Whether the url should be opened in a new window
        /// </summary>
        [DataMember]
        public bool InNewWindow { get; set; }
    }
}

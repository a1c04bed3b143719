using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is a generic object to package certain properties that any caller of the FlowEditService
    /// might want to do.  The objects holds a few properties that are useful in passing along to
    /// the flow designer - the properties can be changed as needed, but this will allow the designer
    /// to receive new properties when needed in the future without breaking compatibility with existing
    /// code.
    /// </summary>
    [DataContract]
    public class FlowEditSession
    {
        [DataMember]
        public string FlowSessionId { get; set; }

        [DataMember]
        public bool ShowInitialScreen { get; set; }

        [DataMember]
        public string UserMessage { get; set; }

        [DataMember]
        public DesignerHeaderDisplayData DesignerHeaderDisplayData { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        [DataMember]
        public string[] VisibleFeatures { get; set; } = new string[0];
    }
}

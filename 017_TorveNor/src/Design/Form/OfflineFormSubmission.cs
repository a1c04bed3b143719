using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// It holds all of the information that is needed in order to run the Form so it can submit.
    /// </summary>
    [DataContract]
    public class OfflineFormSubmission
    {
        [DataMember]
        public DataPair[] ControlsData { get; set; }

        /// <summary>
        /// Declared as object, so the data contract serializer needs the concrete types listed as
        /// known types to round-trip them.
        /// </summary>
        [DataMember]
        public object[] RuleSessionInfos { get; set; }

        /// <summary>
        /// Names the outcome to submit with once the form runs.
        /// </summary>
        [DataMember]
        public string OutcomeName { get; set; }

        public OfflineFormSubmission()
        {
        }
    }
}

using TorveNor.Design.ConfigurationStorage;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;


namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that this end form is the next instruction and defines the content of the form.
    /// </summary>
    [DataContract]
    [Writable]
    public class EndFormInstruction : BaseFormInSessionInstruction, IFormSessionInfoBasedInstruction, IFormInstructionWithData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndFormInstruction"/> class.
        /// </summary>
        /// <param name="flowTrackingId"></param>
        /// <param name="stepTrackingId"></param>
        /// <param name="formData"></param>
        /// <param name="formId"></param>
        public EndFormInstruction(string flowTrackingId, string stepTrackingId, DataPair[] formData, string formId)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            // The array is stored as given, not copied; null is allowed and is passed through to
            // the client.
            FormData = formData;
        }

     
        /// <summary>
        /// Empty constructor
        /// </summary>
        public EndFormInstruction()
        {
        }

        /// <summary>
        /// End form data.
        /// </summary>
        /// <value>
        /// The form data.
        /// </value>
        [DataMember]
        [WritableValue]
        public DataPair[] FormData { get; set; }

        /// <summary>
        /// The responses from outputs with the 'OnStartup' event type
        /// </summary>
        /// <value>
        /// <see cref="EventsReturn"/>
        /// </value>
        [DataMember]
        public EventsReturn StartupEvents { get; set; }
    }
}

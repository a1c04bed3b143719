using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that a form will be suggested after the current form session completes 
    /// </summary>
    [DataContract]
    [Writable]
    public class SuggestNextFormInSessionInstruction : BaseFormInSessionInstruction
    {
        /// <summary>
        /// FormForAssignmentId is not set here and stays null unless assigned separately.
        /// </summary>
        public SuggestNextFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId, string formName)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            FormName = formName;
        }

        public SuggestNextFormInSessionInstruction()
        {
        }

        /// <summary>
        /// Gets or sets the name of the form.
        /// </summary>
        /// <value>
        /// The name of the form.
        /// </value>
        [DataMember]
        [WritableValue]
        public string FormName { get; set; }

        /// <summary>
        /// Gets or sets the form for assignment id.
        /// </summary>
        /// <value>
        /// The form for assignment id.
        /// </value>
		[WritableValue]
		[DataMember]
        public string FormForAssignmentId { get; set; }
    }
}

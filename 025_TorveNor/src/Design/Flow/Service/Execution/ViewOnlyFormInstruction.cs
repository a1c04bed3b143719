using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// View Only form instruction handler. We will present data user can't edit and no interaction can be done.
    /// This is the main flow behind viewing a historical form without faking an edit form.
    /// </summary>
    [DataContract]
    [Writable]
    public class ViewOnlyFormInstruction : NextFormInSessionInstruction
    {

        /// <summary>
        /// Form data is handled by the base class; the completion fields stay at their defaults
        /// until set.
        /// </summary>
        public ViewOnlyFormInstruction(string flowTrackingId, string stepTrackingId, string formId, DataPair[] formData) : base(flowTrackingId, stepTrackingId, formId, formData)
        {
        }

        public ViewOnlyFormInstruction()
        {
        }


        /// <summary>
        /// Stored under the name outcomeSelected but exposed to the client as OutcomeName.
        /// </summary>
        [WritableValue]
        private string outcomeSelected;

        /// <summary>
        /// Outcome that was selected in the form in the step we're reviewing.
        /// </summary>
        [DataMember]
        public string OutcomeName
        {
            get { return outcomeSelected; }
            set { outcomeSelected = value; }
        }
        
        /// <summary>
        /// Defaults to DateTime.MinValue when no completion time is assigned.
        /// </summary>
        [WritableValue]
        private DateTime completedDateTime;

        /// <summary>
        /// Date time that we completed the form (the step).
        /// </summary>
        [DataMember] 
        public DateTime CompletedDateTime
        {
            get { return completedDateTime; }
            set { completedDateTime = value; }
        }

        [WritableValue]
        private string completedByUserId;
        /// <summary>
        /// The user id of the person who completed this step.
        /// </summary>
        [DataMember]
        public string CompletedByUserId
        {
            get { return completedByUserId; }
            set { completedByUserId = value; }
        }

        [WritableValue]
        private string completedByUser;

        /// <summary>
        /// The username of the person who completed this step.
        /// </summary>
        [DataMember]
        public string CompletedByUser
        {
            get { return completedByUser; }
            set { completedByUser = value; }
        }

        [WritableValue]
        private bool completedBySystem;

        /// <summary>
        /// True if this form was completed by system automatically.
        /// </summary>
        [DataMember]
        public bool CompletedBySystem
        {
            get { return completedBySystem; }
            set { completedBySystem = value; }
        }
        
        /// <summary>
        /// The assignment for this step.
        /// </summary>
        [DataMember]
        public string AssignmentID { get; set; }

        /// <summary>
        /// The executed server event State Data, to be provided to the client.
        /// </summary>
        [WritableValue]
        [DataMember]
        public DataPair[] ServerStateData { get; set; }

        /// <summary>
        /// List of sub-control IDs that should be hidden.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string[] HiddenControlIds { get; set; }

        /// <summary>
        /// List of disabled sub-control IDs that should be disabled.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string[] DisableControlIds { get; set; }
    }
}

/*
 * More execution-state instructions. The form instructions built on BaseFormInSessionInstruction
 * end a form session with its data, suggest a next form, or show a completed form as view-only or
 * read-only; the last two extend NextFormInSessionInstruction and so reuse its form data and
 * startup events. FlowRunningAsyncInstruction is the shared base of the completed and stopped
 * results, and the completed one carries a result name and result data. Every class keeps a
 * parameterless constructor that serializers and property-by-property setup can use.
 */
using System;
using TorveNor.ServiceLayer;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Decisions;
using TorveNor.Design.Form;

namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class EndFormInstruction : BaseFormInSessionInstruction, IFormSessionInfoBasedInstruction, IFormInstructionWithData
    {

        /// <summary>
        /// Takes formId last, while the base and NextFormInSessionInstruction take it before the
        /// data, so callers must match this order.
        /// </summary>
        public EndFormInstruction(string flowTrackingId, string stepTrackingId, ServiceLayer.Services.ContextData.DataPair[] formData, string formId)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            this.FormData = formData;
        }

        public EndFormInstruction()
            : base()
        {

        }

        /// <summary>
        /// Not a DataMember, so a data contract serializer leaves the form data out even though
        /// WritableValue marks it.
        /// </summary>
        [WritableValue]
        public ServiceLayer.Services.ContextData.DataPair[] FormData { get; set; }

        [System.Runtime.Serialization.DataMember]
        public EventsReturn StartupEvents
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        public bool UseCompositeControls { get; set; }
    }

    /// <summary>
    /// Result of a completed flow, carrying a result name and result data pairs, both serialized.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class FlowCompletedInstruction : FlowRunningAsyncInstruction
    {
        public FlowCompletedInstruction()
        {
        }
        public FlowCompletedInstruction(string flowTrackingId, string resultName, ServiceLayer.Services.ContextData.DataPair[] resultData)
            : base(flowTrackingId)
        {
            this.ResultName = resultName;
            this.ResultData = resultData;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string ResultName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ResultData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Carries no data beyond what its base holds; the type itself is what distinguishes it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class FlowStoppedInstruction : FlowRunningAsyncInstruction
    {
        public FlowStoppedInstruction()
        {
        }
        public FlowStoppedInstruction(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }

    /// <summary>
    /// Shared base for FlowCompletedInstruction and FlowStoppedInstruction; it adds only the two
    /// constructors to FlowExecutionStateInstruction.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class FlowRunningAsyncInstruction : FlowExecutionStateInstruction
    {

        public FlowRunningAsyncInstruction()
        {
        }

        public FlowRunningAsyncInstruction(string flowTrackingId)
            : base(flowTrackingId)
        {
        }
    }
    

    /// <summary>
    /// Proposes a form without sending its data; FormName and FormForAssignmentId travel with the
    /// form id held by the base.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class SuggestNextFormInSessionInstruction : BaseFormInSessionInstruction
    {
        public SuggestNextFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId, string formName)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            this.FormName = formName;
        }

        public SuggestNextFormInSessionInstruction()
            : base()
        {
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FormName { get; set; }

        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public string FormForAssignmentId
        {
            get;
            set;
        }
    }


    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class ViewOnlyFormInstruction : NextFormInSessionInstruction
    {
        [WritableValue]
        private string outcomeSelected;
        /// <summary>
        /// CompletedDateTime is a non-nullable DateTime, so an instance whose completion time was
        /// never set holds DateTime.MinValue.
        /// </summary>
        [WritableValue]
        private DateTime completedDateTime;
        [WritableValue]
        private string completedByUserId;
        [WritableValue]
        private string completedByUser;
        [WritableValue]
        private bool completedBySystem;

        public ViewOnlyFormInstruction(string flowTrackingId, string stepTrackingId, string formId, ServiceLayer.Services.ContextData.DataPair[] formData) 
            : base(flowTrackingId, stepTrackingId, formId, formData)
        {
        }

        public ViewOnlyFormInstruction() : base()
        {
        }

        [System.Runtime.Serialization.DataMember]
        public string OutcomeName
        {
            get { return outcomeSelected; }
            set { outcomeSelected = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public DateTime CompletedDateTime
        {
            get { return completedDateTime; }
            set { completedDateTime = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string CompletedByUserId
        {
            get { return completedByUserId; }
            set { completedByUserId = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string CompletedByUser
        {
            get { return completedByUser; }
            set { completedByUser = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public bool CompletedBySystem
        {
            get { return completedBySystem; }
            set { completedBySystem = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string AssignmentID { get; set; }

        /// <summary>
        /// ServerStateData and the hidden and disabled control id lists have no DataMember, so data
        /// contract serialization leaves them out; AssignmentID, by contrast, is serialized but
        /// lacks WritableValue.
        /// </summary>
        [WritableValue]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ServerStateData { get; set; }

        [WritableValue]
        public string[] HiddenControlIds { get; set; }

        [WritableValue]
        public string[] DisableControlIds { get; set; }
    }

    /// <summary>
    /// Adds no members and has only a parameterless constructor, so the form id and data must be
    /// set through properties after construction.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class ReadOnlyFormInstruction : NextFormInSessionInstruction
    {

        public ReadOnlyFormInstruction() : base()
        {
        }
    }

}

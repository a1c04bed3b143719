/*
 * Instruction that runs a form inside a form session. It adds optional mobile and tablet form ids
 * and a form-for-assignment id to the flow, step and form ids kept by the base class. The three
 * ids are stored as writable values and exposed as data members with getters and setters.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// A Form Session instruction.  This instruction is one that will run a form.
    /// </summary>
    [DataContract]
    [Writable]
    public class RunFlowWithFormInstruction : BaseFormInSessionInstruction
    {
        [WritableValue]
        private string mobileId;

        [WritableValue]
        private string tabletId;

        [WritableValue]
        private string formForAssignmentId;

        public RunFlowWithFormInstruction()
        {
        }

        /// <summary>
        /// Leaves mobileId, tabletId and formForAssignmentId null.
        /// </summary>
        public RunFlowWithFormInstruction(string flowTrackingId, string stepTrackingId, string formId)
            : base(flowTrackingId, stepTrackingId, formId)
        {
        }

        /// <summary>
        /// Leaves formForAssignmentId null.
        /// </summary>
        public RunFlowWithFormInstruction(string flowTrackingId, string stepTrackingId, string formId, string mobileId, string tabletId)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            this.mobileId = mobileId;
            this.tabletId = tabletId;
        }


        /// <summary>
        /// The mobile view of the desired form.
        /// </summary>
        [DataMember]
        public string MobileId
        {
            get { return mobileId; }
            set { mobileId = value; }
        }

        /// <summary>
        /// The tablet view of the desired form.
        /// </summary>
        [DataMember]
        public string TabletId
        {
            get { return tabletId; }
            set { tabletId = value; }
        }

        /// <summary>
        /// No constructor takes this value; it is set only through this property.
        /// </summary>
        [DataMember]
        public string FormForAssignmentId
        {
            get { return formForAssignmentId; }
            set { formForAssignmentId = value; }
        }
    }
}

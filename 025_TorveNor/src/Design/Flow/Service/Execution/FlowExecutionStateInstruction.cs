/*
 * Models instructions describing the state of a flow run. Every instruction carries tracking ids,
 * a creation time, a processing flag, portal setup info and flow outputs. Subclasses add their own
 * data: required input descriptions, a duplicate-run message, a handler URL, or a form to show
 * with its window size, title and preload settings. The KnownType list lets DataContractSerializer
 * accept the listed subclasses wherever the abstract base is declared.
 * BaseFormInSessionInstruction.InstructionPushed attaches a form instruction to its step's run
 * data and records that as a delta on the top-level tracking data.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// DataContractSerializer rejects a subclass sent under this base type unless it is known, so a
    /// new instruction type needs an entry here or another known-type source.
    /// </summary>
    [DataContract]
    [Writable()]
    [KnownType(typeof(CustomFormInstruction))]
    [KnownType(typeof(FlowRunningAsyncInstruction))]
    [KnownType(typeof(NextFormInSessionInstruction))]
    [KnownType(typeof(ExceptionResultInstruction))]
    [KnownType(typeof(CloseFormSessionInstruction))]
    [KnownType(typeof(SuggestNextFormInSessionInstruction))]
    [KnownType(typeof(FlowCompletedInstruction))]
    [KnownType(typeof(FlowPausedInstructions))]
    [KnownType(typeof(EndFormInstruction))]
    [KnownType(typeof(DuplicateFormRunInstruction))]
    [KnownType(typeof(BaseFormInSessionInstruction))]
    [KnownType(typeof(FlowParametersRequiredInstruction))]
    [KnownType(typeof(ViewOnlyFormInstruction))]
    [KnownType(typeof(StandAloneFormInstruction))]
    public abstract class FlowExecutionStateInstruction
    {
        private BasicPortalSetupInfo _setupInfo = null;
        private bool _beingProcessed = false;
        /// <summary>
        /// Set only when the object is built in code; DataContractSerializer skips initializers, so
        /// deserialized instructions take the stored time.
        /// </summary>
        private DateTime _instructionDateTime = DateUtilities.Now();

        protected FlowExecutionStateInstruction()
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor so the field defaults apply, then sets
        /// FlowTrackingId; TopFlowTrackingId stays null.
        /// </summary>
        protected FlowExecutionStateInstruction(string flowTrackingId)
            : this()
        {
            this.FlowTrackingId = flowTrackingId;
        }

        [DataMember]
        [WritableValue()]
        public DateTime InstructionDateTime
        {
            get
            {
                return _instructionDateTime;
            }

            set
            {
                _instructionDateTime = value;
            }
        }

        [DataMember]
        [WritableValue()]
        public bool BeingProcessed
        {
            // Starts false; nothing in this class changes it.
            get { return _beingProcessed; }
            set { _beingProcessed = value; }
        }

        [DataMember]
        [WritableValue()]
        public string InstructionForUser { get; set; }

        [DataMember]
        [WritableValue()]
        public string TopFlowTrackingId { get; set; }

        [DataMember]
        [WritableValue()]
        public string FlowTrackingId { get; set; }

        /// <summary>
        /// Returns whatever TypeUtilities.FindAllPublicTypes reports for this base type with its
        /// flag set to true, as a reflection-built list beside the fixed KnownType attributes.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            return TypeUtilities.FindAllPublicTypes(typeof(FlowExecutionStateInstruction), true);
        }

        [WritableValue()]
        [DataMember]
        public BasicPortalSetupInfo SetupInfo
        {
            get
            {
                return _setupInfo;
            }
            set
            {
                _setupInfo = value;
            }
        }

        [WritableValue()]
        [DataMember]
        public DataPair[] FlowOutputs { get; set; }
    }

    /// <summary>
    /// Describes the input data a flow needs. InputData has DataMember but no WritableValue, unlike
    /// the base members.
    /// </summary>
    [DataContract]
    [Writable()]
    public class FlowParametersRequiredInstruction : FlowExecutionStateInstruction
    {
        [DataMember]
        public Mapping.DataDescription[] InputData { get; set; }

        public FlowParametersRequiredInstruction()
            : base()
        {
        }
    }

    /// <summary>
    /// Carries a message about a duplicate form run; Message, like InputData above, is marked
    /// DataMember only.
    /// </summary>
    [DataContract]
    [Writable()]
    public class DuplicateFormRunInstruction : FlowExecutionStateInstruction
    {
        private string _message = null;

        public DuplicateFormRunInstruction()
            : base()
        {
        }

        public DuplicateFormRunInstruction(string message)
            : this()
        {
            this._message = message;
        }

        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }

    /// <summary>
    /// Adds a handler URL to the base instruction; its own KnownType entry repeats
    /// CustomFormInstruction from the base list.
    /// </summary>
    [DataContract]
    [Writable()]
    [KnownType(typeof(CustomFormInstruction))]
    public abstract class BaseInstructionWithHandlerURL : FlowExecutionStateInstruction
    {
        private string handlerURL;

        protected BaseInstructionWithHandlerURL()
            : base()
        {
        }

        /// <summary>
        /// Sets FlowTrackingId through the base and stores the URL as given, null included.
        /// </summary>
        protected BaseInstructionWithHandlerURL(string flowTrackingId, string handlerUrl)
            : base(flowTrackingId)
        {
            this.handlerURL = handlerUrl;
        }

        [WritableValue()]
        [DataMember]
        public string HandlerUrl
        {
            get
            {
                return this.handlerURL;
            }
            set
            {
                this.handlerURL = value;
            }
        }
    }

    [Writable()]
    [KnownType(typeof(Design.Form.RunFlowWithFormInstruction))]
    [DataContract()]
    public abstract class BaseFormInSessionInstruction : FlowExecutionStateInstruction, IFormInstructionWithStepTrackingId
    {
        /// <summary>
        /// Public even though the class is abstract. The size types keep the enum default here,
        /// unlike with the three-argument constructor.
        /// </summary>
        public BaseFormInSessionInstruction()
        {

        }
        /// <summary>
        /// Defaults the form to DesignerSize inside a sub-dialog and Maximized in its own window.
        /// FlowId, StepId, titles and dimensions are left for the caller to fill.
        /// </summary>
        public BaseFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId)
            : base(flowTrackingId)
        {
            this.FormID = formId;
            this.SizeTypeInSubDialog = Execution.SizeType.DesignerSize;
            this.SizeTypeInOwnWindow = Execution.SizeType.Maximized;
            this.StepTrackingId = stepTrackingId;
        }

        [DataMember]
        [WritableValue()]
        public string FormID { get; set; }

        [DataMember]
        [WritableValue()]
        public string FlowId { get; set; }

        [DataMember]
        [WritableValue()]
        public string StepId { get; set; }

        [DataMember]
        [WritableValue()]
        public string StepName { get; set; }

        [DataMember]
        [WritableValue()]
        public bool OverrideFormTitle { get; set; }

        [DataMember]
        [WritableValue()]
        public string FormTitle { get; set; }

        [DataMember]
        [WritableValue()]
        public TorveNor.ServiceLayer.Services.ConfigurationStorage.FormTitleSettings TitleSettings { get; set; }

        [DataMember]
        [WritableValue()]
        public SizeType SizeTypeInSubDialog { get; set; }

        [DataMember]
        [WritableValue()]
        public SizeType SizeTypeInOwnWindow { get; set; }

        [DataMember]
        [WritableValue()]
        public bool OwnWindowSetSizeOnlyIfNotSpecified { get; set; }

        [DataMember]
        [WritableValue()]
        public DesignerColor OwnWindowBackgroundColor { get; set; }


        [DataMember]
        [WritableValue()]
        public bool OwnWindowSetBackgroundColorOnlyIfNotSpecified { get; set; }

        [DataMember]
        [WritableValue()]
        public int OwnWindowWidth { get; set; }

        [DataMember]
        [WritableValue()]
        public int OwnWindowHeight { get; set; }

        [DataMember]
        [WritableValue()]
        public bool SubDialogSetSizeOnlyIfNotSpecified { get; set; }

        [DataMember]
        [WritableValue()]
        public int SubDialogWidth { get; set; }

        [DataMember]
        [WritableValue()]
        public int SubDialogHeight { get; set; }

        [DataMember]
        [WritableValue()]
        public string StepTrackingId { get; set; }

        [DataMember]
        [WritableValue()]
        public bool DoNotAllowResize { get; set; }

        [DataMember]
        [WritableValue()]
        public string MessageIfFormOrFlowIsNotCurrent { get; set; }

        [DataMember]
        [WritableValue()]
        public FormPositionType SubDialogPositionType { get; set; }

        [DataMember]
        [WritableValue()]
        public PreloadFormInformation[] PreloadFormList { get; set; }

        [DataMember]
        [WritableValue()]
        public bool SubDialogUseHideTiltleBarFromHost { get; set; }

        [DataMember]
        [WritableValue()]
        public bool HideTitleBar { get; set; }

        /// <summary>
        /// This and BackgroundFormTimeStamp are the only members of this class with DataMember but
        /// no WritableValue.
        /// </summary>
        [DataMember]
        public long TimeStamp { get; set; }

        [DataMember]
        public long BackgroundFormTimeStamp { get; set; }

        /// <summary>
        /// Looks up the run data for StepTrackingId, so that id must be set first. If the data is
        /// found, it stores this instruction on it and adds an AddRunningStepData delta to the
        /// top-level tracking data. The delta carries this flow's full tracking id and the step
        /// data. If none is found nothing changes, and a null data argument throws.
        /// </summary>
        public void InstructionPushed(AbstractFlowTrackingData data)
        {
            var stepdata = data.GetFlowStepRunData(this.StepTrackingId, false);

            if (stepdata != null)
            {
                // Assigned before the delta is created, so the step data handed to the delta
                // already has this instruction.
                stepdata.Instructions = this;
                data.GetTopTrackingData().AddDeltaObject(
                    new AddRunningStepData()
                    {
                        ActionFlowTrackingId = data.FullFlowTrackingID,
                        Data = stepdata
                    });
            }
        }

        [DataMember]
        [WritableValue()]
        public String FormSessionId { get; set; }
    }

    /// <summary>
    /// A form to load ahead of use. TimeStamp is nullable, so an unset value stays distinct from 0.
    /// </summary>
    [Writable()]
    [DataContract()]
    public class PreloadFormInformation
    {
        [DataMember]
        [WritableValue()]
        public string FormId { get; set; }

        [DataMember]
        [WritableValue()]
        public long? TimeStamp { get; set; }

        public PreloadFormInformation()
        {
        }
    }

    /// <summary>
    /// A form instruction that also carries the data to fill the form with.
    /// </summary>
    [Writable()]
    [DataContract()]
    public class NextFormInSessionInstruction : BaseFormInSessionInstruction, IFormSessionInfoBasedInstruction, IFormInstructionWithData
    {
        /// <summary>
        /// formData is stored as given, null included; StartupEvents and UseCompositeControls stay
        /// at their defaults.
        /// </summary>
        public NextFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId, DataPair[] formData)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            this.FormData = formData;
        }

        public NextFormInSessionInstruction()
            : base()
        {
        }

        [DataMember]
        [WritableValue()]
        public DataPair[] FormData { get; set; }

        /// <summary>
        /// StartupEvents and UseCompositeControls have DataMember only, so only the data contract
        /// lists them among the serialized members.
        /// </summary>
        [DataMember]
        public Design.Form.EventsReturn StartupEvents { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool UseCompositeControls { get; set; }
    }
}

/*
 * Serializable instruction types that describe what a running flow hands back to its caller: show
 * a form within a form session, open a custom handler URL, report an exception, or close the
 * session. Two abstract bases hold what their families share, a handler URL on one side and the
 * form, window sizing, title and preload settings on the other, while the concrete classes add
 * their own payload. BaseFormInSessionInstruction.InstructionPushed ties an instruction to live
 * tracking state by storing it on the matching step run data and queuing a delta on the top
 * tracking record. ExceptionResultInstruction turns an exception and the tracking ids into display
 * strings and an entity id, falling back to defaults when pieces are missing.
 */
using System;
using TorveNor.ServiceLayer;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Abstract base for instructions that point the client at a handler URL; KnownType lets a data
    /// contract serializer resolve a CustomFormInstruction where this base type is declared.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    [KnownType(typeof(CustomFormInstruction))]
    public abstract class BaseInstructionWithHandlerURL : FlowExecutionStateInstruction
    {
        /// <summary>
        /// Backing field for HandlerUrl; the property is the serialized member, so the field itself
        /// carries no attributes.
        /// </summary>
        private string handlerURL;

        /// <summary>
        /// Used by serializers and derived parameterless constructors; HandlerUrl stays null until
        /// it is set.
        /// </summary>
        protected BaseInstructionWithHandlerURL()
        {
        }
        
        protected BaseInstructionWithHandlerURL(string flowTrackingId, string handlerUrl)
            : base(flowTrackingId)
        {
            this.handlerURL = handlerUrl;
        }

        [WritableValue]
        [System.Runtime.Serialization.DataMember]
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

    /// <summary>
    /// Abstract base for instructions that place a form in a form session, holding the form id,
    /// title overrides and the sizing, colour and position options for both an own window and a sub
    /// dialog. KnownType registers RunFlowWithFormInstruction for polymorphic data contract
    /// serialization.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    [KnownType(typeof(TorveNor.Design.Form.RunFlowWithFormInstruction))]
    public abstract class BaseFormInSessionInstruction : FlowExecutionStateInstruction, TorveNor.Design.Flow.IFormInstructionWithStepTrackingId
    {

        /// <summary>
        /// Leaves every option at its type default, including both size types; the designer-size
        /// and maximized starting values come only from the three-argument constructor.
        /// </summary>
        public BaseFormInSessionInstruction()
        {
        }

        /// <summary>
        /// Starts the sub dialog at designer size and the own window maximized, which callers may
        /// override through the properties. DataContractSerializer does not run constructors when
        /// it deserializes, so these defaults apply only to instances built in code.
        /// </summary>
        public BaseFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId)
            : base(flowTrackingId)
        {
            this.FormID = formId;
            this.SizeTypeInSubDialog = SizeType.DesignerSize;
            this.SizeTypeInOwnWindow = SizeType.Maximized;
            this.StepTrackingId = stepTrackingId;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FormID
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FlowId
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string StepId
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string StepName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool OverrideFormTitle
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FormTitle
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public FormTitleSettings TitleSettings
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public SizeType SizeTypeInSubDialog
        { 
            get; 
            set; 
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public SizeType SizeTypeInOwnWindow
        {
            get; 
            set; 
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool OwnWindowSetSizeOnlyIfNotSpecified
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool OwnWindowSetBackgroundColorOnlyIfNotSpecified
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public DesignerColor OwnWindowBackgroundColor
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public int OwnWindowWidth
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public int OwnWindowHeight
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool SubDialogSetSizeOnlyIfNotSpecified
        {
            get;
            set;
        }


        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public int SubDialogWidth
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public int SubDialogHeight
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string StepTrackingId
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool DoNotAllowResize
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string MessageIfFormOrFlowIsNotCurrent
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public FormPositionType SubDialogPositionType
        {
            get;
            set;
        }

        /// <summary>
        /// Forms to preload alongside this one, each pairing a form id with an optional timestamp;
        /// the array stays null when it is never set.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public PreloadFormInformation[] PreloadFormList
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool SubDialogUseHideTiltleBarFromHost
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool HideTitleBar { get; set; }

        /// <summary>
        /// TimeStamp and BackgroundFormTimeStamp are serialized but, unlike the other members here,
        /// lack WritableValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long TimeStamp { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long BackgroundFormTimeStamp { get; set; }

        /// <summary>
        /// Looks up the step run data for StepTrackingId, points its Instructions at this
        /// instruction, and records an AddRunningStepData delta on the topmost tracking data,
        /// tagged with this record's full flow tracking id. When no step data is found the call
        /// does nothing and no delta is queued.
        /// </summary>
        public void InstructionPushed(AbstractFlowTrackingData data)
        {
            var stepData = data.GetFlowStepRunData(this.StepTrackingId, false);
            if (stepData != null)
            {
                stepData.Instructions = this;
                // The delta's Data is the same step data object that was just given this
                // instruction.
                data.GetTopTrackingData().AddDeltaObject(new AddRunningStepData()
                {
                    ActionFlowTrackingId = data.FullFlowTrackingID,
                    Data = stepData,
                });
            }
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FormSessionId { get; set; }
    }

    /// <summary>
    /// Entry in PreloadFormList; TimeStamp is nullable, so an entry can name a form without a
    /// timestamp.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class PreloadFormInformation
    {
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string FormId { get; set; }
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public long? TimeStamp { get; set; }
    }



    /// <summary>
    /// Instruction to show the next form in the current session together with its data, startup
    /// events and a composite-controls flag.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class NextFormInSessionInstruction : BaseFormInSessionInstruction, IFormSessionInfoBasedInstruction, IFormInstructionWithData
    {
        public NextFormInSessionInstruction(string flowTrackingId, string stepTrackingId, string formId, ServiceLayer.Services.ContextData.DataPair[] formData)
            : base(flowTrackingId, stepTrackingId, formId)
        {
            this.FormData = formData;
        }

        public NextFormInSessionInstruction() : base()
        {
        }

        /// <summary>
        /// Has WritableValue but no DataMember, so a data contract serializer leaves the form data
        /// out.
        /// </summary>
        [WritableValue]
        public ServiceLayer.Services.ContextData.DataPair[] FormData { get; set; }

        [System.Runtime.Serialization.DataMember]
        public TorveNor.Design.Form.EventsReturn StartupEvents
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        public bool UseCompositeControls { get; set; }
    }

    /// <summary>
    /// Instruction reporting a flow failure. The exception object stays in memory only; the members
    /// that are serialized are the message, the full text, the rich name and description, the title
    /// and the platform entity identifiers derived from it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class ExceptionResultInstruction : FlowExecutionStateInstruction
    {
        private string title;
        private string richName;
        private string richDescription;
        private string stepTrackingId;
        private Exception _exceptionValue;

        /// <summary>
        /// Private overrides for the platform entity type and id, filled from an
        /// IDescribedException or through the public setters; when they are empty, the public
        /// getters compute fallbacks.
        /// </summary>
        [WritableValue]
        private string platformEntityType;
        [WritableValue]
        private string platformEntityId;

        public ExceptionResultInstruction()
        {
        }

        /// <summary>
        /// The other constructors chain to this one; stepTrackingId1 may be null, which the
        /// overload taking only an exception passes.
        /// </summary>
        public ExceptionResultInstruction(string flowTrackingId, string stepTrackingId1, string exceptionMessage, string exceptionText)
            : base(flowTrackingId)
        {
            this.ExceptionMessage = exceptionMessage;
            this.ExceptionText = exceptionText;
            this.stepTrackingId = stepTrackingId1;
        }

        /// <summary>
        /// Reads ex.Message and ex.ToString() in the chained call, so a null ex throws
        /// NullReferenceException before ExceptionValue is set; the step tracking id stays null.
        /// </summary>
        public ExceptionResultInstruction(string flowTrackingId, Exception ex)
            : this(flowTrackingId, null, ex.Message, ex.ToString())
        {
            this.ExceptionValue = ex;
        }

        public ExceptionResultInstruction(string flowTrackingId, string stepTrackingId, Exception ex)
            : this(flowTrackingId, stepTrackingId, ex.Message, ex.ToString())
        {
            this.ExceptionValue = ex;
        }

        /// <summary>
        /// Not a data member, so only the strings derived from the exception survive serialization.
        /// </summary>
        public Exception ExceptionValue
        {
            get
            {
                return this._exceptionValue;
            }
            // Storing an IDescribedException copies its rich name, description, entity type and
            // entity id into this instruction. Any other exception leaves those fields as they
            // were, so their getters fall back to ExceptionMessage, ExceptionText and the values
            // based on the tracking ids.
            set
            {
                this._exceptionValue = value;

                if (value is IDescribedException)
                {
                    var platformExc = value as IDescribedException;
                    this.RichDescription = platformExc.GetRichDescription();
                    this.RichName = platformExc.GetRichName();

                    // The null-conditional keeps a missing entity type from throwing; a null type
                    // name later makes PlatformEntityTypeName fall back to the name built from the
                    // namespace, as long as an entity id resolves.
                    this.platformEntityType = platformExc.GetEntityType()?.FullName;
                    this.platformEntityId = platformExc.GetEntityId();
                }
            }
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string ExceptionMessage
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string ExceptionText
        {
            get;
            set;
        }

        /// <summary>
        /// Left out of data contract serialization; its value survives only through the computed
        /// PlatformEntityId.
        /// </summary>
        public string StepTrackingId
        {
            get
            {
                return this.stepTrackingId;
            }
            set
            {
                this.stepTrackingId = value;
            }
        }

        /// <summary>
        /// A null title reads as "Flow Run Error", so setting null restores the default; an empty
        /// string is returned as is.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string Title
        {
            get { return this.title ?? "Flow Run Error"; }
            set { this.title = value; }
        }

        /// <summary>
        /// RichName falls back to ExceptionMessage and RichDescription to ExceptionText whenever no
        /// rich value was stored.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string RichName
        {
            get { return this.richName ?? this.ExceptionMessage; }
            set { this.richName = value; }
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string RichDescription
        {
            get { return this.richDescription ?? this.ExceptionText; }
            set {  this.richDescription = value; }
        }

        /// <summary>
        /// Returns null whenever PlatformEntityId resolves empty, even if a type name was stored;
        /// otherwise a stored type name takes precedence over the default built from the namespace.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string PlatformEntityTypeName
        {
            get
            {
                if (string.IsNullOrEmpty(this.PlatformEntityId))
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(this.platformEntityType))
                {
                    return this.platformEntityType;
                }

                // For example, in this namespace that gives
                // "TorveNor.Design.Flow.Service.Execution.FlowStepErrorPlatformEntity".
                return this.GetType().Namespace + ".FlowStepErrorPlatformEntity";
            }
            set
            {
                this.platformEntityType = value;
            }
        }

        /// <summary>
        /// Resolves the id in this order: a stored id, then null when both tracking ids are empty,
        /// then the flow tracking id alone when no step id exists, and otherwise both joined by a
        /// bar. For example, flow "F1" with step "S2" gives "F1|S2", and flow "F1" alone gives
        /// "F1". Step "S2" with no flow id gives "|S2", because string concatenation treats null as
        /// empty.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string PlatformEntityId
        {
            get
            {
                if (!string.IsNullOrEmpty(this.platformEntityId))
                {
                    return this.platformEntityId;
                }

                if (string.IsNullOrEmpty(this.FlowTrackingId) && string.IsNullOrEmpty(this.StepTrackingId))
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(this.FlowTrackingId) && string.IsNullOrEmpty(this.StepTrackingId))
                {
                    return this.FlowTrackingId;
                }

                return this.FlowTrackingId + "|" + this.StepTrackingId;
            }
            set
            {
                this.platformEntityId = value;
            }
        }
    }

    /// <summary>
    /// Instruction that ends the form session, with a closing message and optional navigation
    /// targets: a folder, a URL, a page name, or a report id with parameters.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class CloseFormSessionInstruction : FlowExecutionStateInstruction
    {
        /// <summary>
        /// Starts true for instances built through a constructor. A serializer that skips
        /// constructors, as DataContractSerializer does, leaves it false unless the serialized data
        /// sets it.
        /// </summary>
        private bool openInNewWindow = true;

        public CloseFormSessionInstruction() : base()
        {
        }

        public CloseFormSessionInstruction(string flowTrackingId, string closeMessage)
            : base(flowTrackingId)
        {
            this.CloseMessage = closeMessage;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string CloseMessage
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string NavigateToFolderId
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string Url
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool OpenInNewWindow
        {
            get { return this.openInNewWindow; }
            set { this.openInNewWindow = value; }
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool NavigateInSubWindow { get; set; }


        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string PageName { get; set; }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public string ReportId { get; set; }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] Parameters { get; set;
        }

        [System.Runtime.Serialization.DataMember]
        [WritableValue]
        public bool UpdateNavigationParameters { get; set; }
    }

}

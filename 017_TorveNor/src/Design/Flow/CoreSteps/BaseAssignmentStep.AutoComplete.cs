/*
 * Configures email-response and auto-complete settings for an assignment step. It creates hidden
 * helper flows on first read, each keyed by flow id, step id and a fixed suffix, and saves them
 * through ConfigurationStorageService. It also sends suggestion emails. Alongside the step it
 * defines a flow behavior for form assignment handler flows, and an execution action. That action
 * completes an assignment on save or complete, and otherwise runs a lease check and keeps itself.
 */
using System;
using System.ComponentModel;
using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Email.EmailTemplates;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Rebex.Mail;
using Rebex.Mime.Headers;

namespace TorveNor.Design.Flow.CoreSteps;

public abstract partial class BaseAssignmentStep : BaseFlowAwareStep, IKeepStartData, INotRuleStep, IFindPriorStep, IExportable, IWritable, IImportable, ICloneDataStep, IAddedToFlow, IFlowAwareStep, IFlowAwareInputMappingChanged, IMergeDataProviderStep {
    /// <summary>
    /// True only when the description has a type and that type's name resolves to Assignment. A
    /// null type gives false without a lookup, and a null type name is looked up as an empty
    /// string.
    /// </summary>
    public static Func<DataDescription, bool> IsAssignmentTypePresentFunc = d => d.Type != null && TypeUtilities.FindTypeByFullName(d.Type.GetTypeName()??string.Empty, true) == typeof(Assignment);

    /// <summary>
    /// Shared by every step instance; here it is used only to check whether a registration with a
    /// generated flow id already exists.
    /// </summary>
    private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

    #region Email Resume Options

    [PropertyClassification(new[] { "Email", "Email Response Handling", "Email Processing Flow" }, "Process Email Response Flow", 1)]
    [ElementRegistrationPickerEditor(new [] { ElementType.Flow }, typeof(CustomEmailParsingFlowBehavior), PickerActions.All)]
    [BooleanPropertyHidden("ProcessEmailResponses", false)]
    public string ProcessEmailResponseFlow {
        // Reading this property can write configuration: the first read with an empty field either
        // adopts an existing registration or creates and saves a new flow.
        get
        {
            // With email responses turned off, the getter returns null and creates or ensures
            // nothing.
            if (!processEmailResponses)
            {
                return null;
            }

            if (string.IsNullOrEmpty(processEmailResponseFlow))
            {
                // For flow "F1" and step "S2" the id is "F1.S2.emailprocess", so each step maps to
                // exactly one email flow.
                string id = this.Flow.Id + "." + this.FlowStep.Id + ".emailprocess";

                // When a registration with this id already exists, the field is set to that id
                // and no new flow is created.
                if (orm.Exists(id))
                {
                    processEmailResponseFlow = id;
                }
                else
                {
                    string newFlowName = GetFlowName(this.Flow.FolderId, this.FlowStep.Name + " Email Process Flow");
                    var newFlow = new Flow(newFlowName);
                    newFlow.SetFlowBehaviorType(typeof(CustomEmailParsingFlowBehavior));
                    // The new flow holds just a start step and an end step, placed at fixed
                    // designer coordinates.
                    newFlow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                    newFlow.AddStep(new FlowStep(new EndStep()) { X = 300, Y = 300 });
                    ElementRegistration registration = new ElementRegistration();
                    registration.EntityFolderID = this.Flow.FolderId;
                    registration.Name = newFlowName;
                    registration.ComponentRegistrationId = id;
                    registration.ElementAttribute = new ElementType[] { ElementType.Flow };
                    // The registration is hidden, so the generated flow does not appear as a
                    // standalone element.
                    registration.Hidden = true;
                    // The registration is saved together with the serialized flow, under the
                    // current user context.
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, WritableHelper.Write(newFlow));

                    processEmailResponseFlow = id;
                }
            }

            // EnsureProcessEmailFlow is called on every enabled read, whether the id was just
            // created or already set.
            this.EnsureProcessEmailFlow(true);
            return processEmailResponseFlow;
        }
        set
        {
            // Only the generated id is accepted. Any other value resets the field to that id and
            // throws, without raising a change notification.
            string id = this.Flow.Id + "." + this.FlowStep.Id + ".emailprocess";
            if (value != id) {
                processEmailResponseFlow = id;
                throw new BusinessRuleException("Email flows cannot be changed when they are 'private'");
            }
            else {
                processEmailResponseFlow = value;
                OnPropertyChanged(nameof(this.ProcessEmailResponseFlow));
            }
        }
    }

    [BooleanPropertyHidden("ProcessEmailResponses", false)]
    [PropertyClassification(new[] { "Email", "Email Response Handling", "Email Processing Flow" }, "Send Do Not Match [After Flow]", 1)]
    public bool SendDoNotMatchEmailOnProcessInvalid {
        get => _sendDoNotMatchEmailOnProcessInvalid;
        set {
            _sendDoNotMatchEmailOnProcessInvalid = value;
            OnPropertyChanged(nameof(this.SendDoNotMatchEmailOnProcessInvalid));
        }
    }

    /// <summary>
    /// The email goes from EmailFrom to one address, with the HTML body wrapped in the template
    /// chosen by emailTemplateId.
    /// </summary>
    private void SendSuggestionEmail(string accountEmail, string subject, string body, FileData[] files) {
        var message = new MailMessage();

        message.From = new MailAddress(this.EmailFrom);
        message.To.Add(accountEmail);
        message.Subject = subject;
        message.BodyHtml = EmailTemplateService.Instance.GetTemplatedBody(UserContextHolder.GetCurrent(), this.emailTemplateId, body);

        // Inline image handling runs only for a non-blank body that contains an img tag.
        if (!string.IsNullOrWhiteSpace(body) && body.Contains("<img"))
        {
            SendEmailStep.LinkImagesAsResources(message, body);
        }

        // A null array adds no attachments. Otherwise each file's bytes become an in-memory
        // attachment under its file name.
        if (files != null)
        {
            foreach (FileData file in files)
            {
                message.Attachments.Add(new(
                    new MemoryStream(file.Contents), file.FileName
                ));
            }
        }

        TorveNor.Utilities.Notification.MailHelper.SendEmailMessage(message);
    }

    #endregion

    #region Auto Complete Code

    [PropertyHiddenByValue(nameof(ShowAssignments), true)]
    [PropertyClassification(1, "Auto Complete", "Auto Complete Step")]
    public virtual bool AutoComplete {
        get
        {
            if (FormAssignmentType == FormAssignmentType.Core)
                return false;

            return autoComplete;
        }
        set
        {
            autoComplete = value;
            this.OnPropertyChanged(nameof(AutoComplete));
        }
    }

    [BooleanPropertyHidden(nameof(AutoComplete), false)]
    [PropertyClassification(2, "Auto Complete Time From Data", "Auto Complete Step")]
    public virtual bool AutoCompleteTimeFromData {
        get
        {
            if (FormAssignmentType == FormAssignmentType.Core)
                return false;

            return autoCompleteTimeFromData;
        }
        set
        {
            autoCompleteTimeFromData = value;
            this.OnPropertyChanged(nameof(AutoCompleteTimeFromData));
            // Changing this flag also raises a change notification for InputData.
            this.OnPropertyChanged(nameof(InputData));
        }
    }

    [BooleanPropertyHidden(nameof(AutoComplete), false)]
    [PropertyClassification(4, "Scenarios [Additional Outcomes for AutoComplete]", "Auto Complete Step")]
    [LinkArrayEditor()]
    public virtual DefaultCustomFormStepOutcome[] AutoCompleteOutcomes {
        // A null backing array reads as a new empty array, so callers never see null.
        get => this.autoCompleteData ?? (new DefaultCustomFormStepOutcome[0]);
        set
        {
            this.autoCompleteData = value;
            this.OnPropertyChanged(nameof(AutoCompleteOutcomes));
            // Outcomes and OutcomeScenarios are notified too, as the property raises changes for
            // them along with itself.
            this.OnPropertyChanged(nameof(Outcomes));
            this.OnPropertyChanged(nameof(OutcomeScenarios));
        }
    }

    [BooleanPropertyHidden(nameof(AutoComplete), false)]
    [PropertyClassification(5, "Auto Complete Flow", "Auto Complete Step")]
    [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(FormAutoCompleteFlowBehavior), PickerActions.Edit)]
    public virtual string AutoCompleteFlowId {
        get
        {
            // A flow is created only while AutoComplete is on. Otherwise an empty id is returned
            // as is, after EnsureAutoCompleteFlow still runs.
            if (AutoComplete && string.IsNullOrEmpty(autoCompleteFlowId))
            {

                // Same id scheme as the email flow with an ".autocomplete" suffix, e.g.
                // "F1.S2.autocomplete".
                string id = this.Flow.Id + "." + this.FlowStep.Id + ".autocomplete";
                if (orm.Exists(id))
                {
                    autoCompleteFlowId = id;
                }
                else
                {
                    string newFlowName = GetFlowName(this.Flow.FolderId, this.FlowStep.Name + " Auto Complete Flow");
                    var newFlow = new Flow(newFlowName);
                    newFlow.SetFlowBehaviorType(typeof(FormAutoCompleteFlowBehavior));
                    newFlow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                    // Unlike the email flow, the end step's outcome is named "Step Not Complete".
                    newFlow.AddStep(new FlowStep(new EndStep { OutcomeName = "Step Not Complete" }) { X = 300, Y = 300 });
                    ElementRegistration registration = new ElementRegistration();
                    registration.EntityFolderID = this.Flow.FolderId;
                    registration.Name = newFlowName;
                    registration.ComponentRegistrationId = id;
                    registration.ElementAttribute = new ElementType[] { ElementType.Flow };
                    registration.Hidden = true;
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, WritableHelper.Write(newFlow));

                    autoCompleteFlowId = id;
                }
            }

            this.EnsureAutoCompleteFlow(true);
            return autoCompleteFlowId;
        }
        set
        {
            // As with the email flow, any value other than the generated id is replaced by it and
            // rejected with an exception.
            string id = this.Flow.Id + "." + this.FlowStep.Id + ".autocomplete";
            if (value != id) {
                autoCompleteFlowId = id;
                throw new BusinessRuleException("Auto Complete flows cannot be changed when they are 'private'");
            }
            else {
                autoCompleteFlowId = value;
                OnPropertyChanged(nameof(this.AutoCompleteFlowId));
            }
        }
    }

    [PropertyHidden]
    protected virtual int MinAllowedAutoCompleteTimeSpan {
        get 
        { 
            return 5; 
        }
    }
    [PropertyHidden]
    protected int MinRecommendedAutoCompleteTimeSpan
    {
        get
        {
            return 5;
        }
    }


    /// <summary>
    /// Defaults to 15 minutes and is stored with the step's written data.
    /// </summary>
    [WritableValue]
    TimeSpan autoCompleteTimeSpan = TimeSpan.FromMinutes(15);

    public static string AUTO_COMPLETE_TIMESPAN = "Check Auto Complete In Seconds";
    [BooleanPropertyHidden(nameof(AutoComplete), false)]
    [PropertyClassification(6, "Check Time Span", "Auto Complete Step")]
    public virtual TimeSpan AutoCompleteTimeSpan {
        get => autoCompleteTimeSpan;
        set
        {
            // Values below the minimum are raised to it: with the base minimum of 5, setting 2
            // seconds stores 5 seconds, while 15 minutes is kept unchanged. The notification fires
            // in both cases.
            if (value < TimeSpan.FromSeconds(MinAllowedAutoCompleteTimeSpan))
                value = TimeSpan.FromSeconds(MinAllowedAutoCompleteTimeSpan);
            autoCompleteTimeSpan = value;
            OnPropertyChanged(nameof(AutoCompleteTimeSpan));
        }
    }

    #endregion


    Log log = new Log("FlowStep");

    /// <summary>
    /// Default text kept with the step's data.
    /// </summary>
    [WritableValue]
    string messageOnFormNotBeingAvailable = "Form has already been completed";


    /// <summary>
    /// Nullable flag, defaulting to false rather than null.
    /// </summary>
    [WritableValue()]
    bool? automaticallyShowAssignedForms = false;

    [WritableValue]
    bool showTopBar = true;

    [WritableValue]
    private AssignmentDisplayLocation displayLocation = AssignmentDisplayLocation.Center;

    /// <summary>
    /// Default sender address, taken from the service layer's support email constant.
    /// </summary>
    [WritableValue]
    string emailFrom = ServiceLayer.Constants.SUPPORT_EMAIL_ADDRESS;

    public class AlreadyExitedException : Exception { }

    public enum ShowAssignedForms
    {
        Suggest,
        Never,
        Always,
        Dynamic,
    }

    /// <summary>
    /// The Description attributes supply display labels; None has no label.
    /// </summary>
    public enum EmailHandlingEnum
    {
        None,
        [Description("Default")]
        Default,
        [Description("Email Response Only")]
        EmailResponse,
        [Description("Links Only")]
        Links,
    }

    public enum EmailNotificationType
    {
        Default,
        None,
        Custom,
    }
}

/// <summary>
/// Behavior for handler flows generated for an assignment's step run. It is user settable and kept
/// out of recent results.
/// </summary>
public class FormAssignmentHandlerFlowBehavior : FormFlowBehavior
{
    public override string Name => "Form Assignment Handler Flow";

    public override string Category => "For Forms";

    public override bool IncludeInRecentResults => false;

    public override bool IsUserSettable => true;

    /// <summary>
    /// Flow input data is shown for every flow, whatever flow is passed in.
    /// </summary>
    public override bool ShowFlowInputData(Flow f)
    {
        return true;
    }

    public override string CreateGalleryImage => "behavior icons|form-assignments.svg";

    public override string GetDescription()
    {
        return "This is the start flow that is automatically generated when enabling the Private type on the \"On Step Run\" of an assignment.";
    }
}

/// <summary>
/// Deferred action tied to one assignment. It carries the user context, message and result path
/// used to complete that assignment.
/// </summary>
public class FormAssignmentExecutionAction : IFlowExecutionAction
{
    private string assignmentId;
    private readonly string flowTrackingId;
    private string message;
    private string resultPath;
    private AbstractUserContext forContext;

    public FormAssignmentExecutionAction(AbstractUserContext forContext, string assignmentId, string flowTrackingId, string message, string resultPath)
    {
        this.forContext = forContext;
        this.assignmentId = assignmentId;
        this.flowTrackingId = flowTrackingId;
        this.message = message;
        this.resultPath = resultPath;
    }

    public string AssignmentId { get => this.assignmentId; }

    /// <summary>
    /// If the assignment no longer exists, the action asks to be removed.
    /// </summary>
    public ActionResult Run(ActionType typeOfAction)
    {
        var assignment = orm.Fetch(this.assignmentId);
        if (assignment == null)
            return ActionResult.Remove;

        // Save and Complete both complete the assignment with the stored notes. The root user
        // context is used when none was supplied, and the action is then removed.
        if (typeOfAction == ActionType.Save || typeOfAction == ActionType.Complete)
        {
            AssignmentService.Instance.CompleteAssignmentWithNotes(this.forContext??UserContextHolder.GetRootUserContext(), this.assignmentId, this.message, this.resultPath);
            return ActionResult.Remove;
        }
        else
        {
            // Any other action type only runs the lease check with true and keeps the action for a
            // later run.
            assignment.AmILeaseHolderOrUnleased(true);
            return ActionResult.Keep;
        }
    }

    /// <summary>
    /// A separate ORM for assignments, distinct from the step's ORM for element registrations.
    /// </summary>
    private static ORM<Assignment> orm = new ORM<Assignment>();
}

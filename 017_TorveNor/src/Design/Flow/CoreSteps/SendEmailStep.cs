/*
 * Defines a flow step that builds an email from its mapped inputs and sends it over SMTP. The
 * inputs it asks for are reshaped by the chosen email template: a template with more than one tag
 * replaces the single Body input with one input per tag. At run time, Run calls CreateEmail to
 * assemble a Rebex MailMessage from the StepStartData. It then calls SendEmail, which may retry
 * and then either yields the "sent" outcome, yields the optional "On Error" outcome or rethrows.
 * Setting EmailTemplateName or EmailTemplateId reloads the template's name and tags and raises a
 * change for InputData, so the designer's input list follows the template.
 */
namespace TorveNor.Design.Flow.CoreSteps {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TorveNor;
    using TorveNor.Data.DataTypes;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.InputImpl;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Email.EmailTemplates;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Notification;
    using Rebex.Mail;
    using Rebex.Mime.Headers;

    /// <summary>
    /// Registers the step under the Communication category and groups its properties into the
    /// collapsed Email - Addressing, Settings - Contents and SMTP Settings sections. The
    /// validation, element-usage and creation-info members further down plug into the designer
    /// through the interfaces listed here.
    /// </summary>
    [AutoRegisterStep("Send Email", "Communication", "Email")]
    [EmbeddedElement,ValidationRules, Writable]
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    [CategoryInDialog("Email - Addressing", Collapsed = true, InDialog = false)]
    [CategoryInDialog("Settings - Contents", Collapsed = true, InDialog = false)]
    [CategoryInDialog("SMTP Settings", Collapsed = true, InDialog = false)]
    public class SendEmailStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep, IHandlesCreationInfo
    {
        /// <summary>
        /// When true, the template comes from the designer dropdown. When false, the template name
        /// arrives as the "Email Template" input at run time.
        /// </summary>
        private bool pickEmailTemplate = true;

        /// <summary>
        /// Outcome path taken after a send that throws no exception.
        /// </summary>
        protected const string OUTCOME_PATH = "sent";
        /// <summary>
        /// Outcome path added only while ShowFailPath is on; it carries the exception text as
        /// "Error Message".
        /// </summary>
        protected const string ERROR_OUTCOME_PATH = "On Error";

        /// <summary>
        /// When true, SendEmail uses MailHelper's default server and ignores the smtp field.
        /// </summary>
        [WritableValue]
        protected bool useDefaultSmtp = true;
        [WritableValue]
        private SmtpServerSettings smtp = new SmtpServerSettings();

        /// <summary>
        /// Not marked WritableValue; it is refilled from the template service whenever
        /// EmailTemplateId is set.
        /// </summary>
        private string emailTemplateName;
        /// <summary>
        /// Cached tag list of the current template. A null value or a single tag means the step
        /// falls back to one Body input.
        /// </summary>
        private string[] emailTemplateTags;
        private string emailTemplateId;
        /// <summary>
        /// Nullable so that a stored null can select the older behaviour, where the "Send as Html"
        /// input decides the format. The property setter cannot produce null, because it takes a
        /// non-nullable value.
        /// </summary>
        [WritableValue]
		private EmailContentType? emailContentType = EmailContentType.Auto;
        [WritableValue]
        private bool cleanupHtml = true;
        [WritableValue]
        private bool sendRawHtml;

        private bool showFailPath;
        private bool retryOnFail;
        /// <summary>
        /// Number of extra attempts after the first failure; it only has an effect while
        /// RetryOnFail is on.
        /// </summary>
        private int retryCount = 3;
        /// <summary>
        /// Pause between attempts; zero or a negative value means SendEmail retries at once.
        /// </summary>
        private int retryDelayInSeconds;

        private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// Feeds the dropdown editor of EmailTemplateName and is queried from the service each time
        /// it is read.
        /// </summary>
        [PropertyHidden]
        public string[] TemplateNames => EmailTemplateService.Instance.GetAllTemplateNames(UserContextHolder.GetCurrent());

        /// <summary>
        /// Shown only outside agent flows and only while PickEmailTemplate is true.
        /// </summary>
        [SelectStringEditor(nameof(TemplateNames), SelectStringEditorType.DropdownList, true), PropertyClassification(new string[1]
        {
            "Settings - Contents"
        }, "Email Template", 4), BooleanPropertyHidden("IsAgentFlow", true), BooleanPropertyHidden("PickEmailTemplate", false)]
        public string EmailTemplateName
        {
            get { return emailTemplateName; }
            set
            {
                emailTemplateName = value;
                // Assigning through the property rather than the field runs the EmailTemplateId
                // setter, which reloads the name and tags and notifies InputData.
                EmailTemplateId = EmailTemplateService.Instance.GetTemplateIdByName(UserContextHolder.GetCurrent(), emailTemplateName);
                OnPropertyChanged(nameof(EmailTemplateName));
            }
        }

        [PropertyClassification(new string[1]
        {
            "Settings - Contents"
        }, "Pick Email Template", 3), WritableValue]
        public bool PickEmailTemplate
        {
            get { return pickEmailTemplate; }
            // Also raises a change for InputData, because turning the picker off adds the "Email
            // Template" input.
            set { ChangeProperty(ref pickEmailTemplate, value, nameof(PickEmailTemplate), nameof(InputData)); }
        }

        /// <summary>
        /// Read by the input, default-mapping and body-building methods to decide between the
        /// single Body input and per-tag inputs.
        /// </summary>
        public string[] EmailTemplateTags
        {
            get
            {
                if (string.IsNullOrEmpty(emailTemplateId))
                {
                    emailTemplateTags = EmailTemplateService.Instance.GetTemplateTags(UserContextHolder.GetCurrent(), emailTemplateId);
                }

                return emailTemplateTags;
            }
        }

        /// <summary>
        /// The persisted link to the template; name and tags are derived from it rather than
        /// stored.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public string EmailTemplateId
        {
            get { return emailTemplateId; }
            set
            {
                emailTemplateId = value;
                // A blank id leaves the previous name and tags in place and raises no InputData
                // change.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    emailTemplateName = EmailTemplateService.Instance.GetTemplateNameById(UserContextHolder.GetCurrent(), emailTemplateId);
                    emailTemplateTags = EmailTemplateService.Instance.GetTemplateTags(UserContextHolder.GetCurrent(), emailTemplateId);
                    OnPropertyChanged(nameof(InputData));
                }
            }
        }

        /// <summary>
        /// Produces the final body text through the template service. Fewer than two tags means the
        /// "Body" input is merged into the template. Otherwise each tag's input value is sent as
        /// tag data.
        /// </summary>
        private string GetMailMessage(StepStartData data)
        {
            if (EmailTemplateTags == null || EmailTemplateTags.Length <= 1)
            {
                // A missing Body input is passed on as null; a non-string value would throw
                // InvalidCastException at this cast.
                var body = data.Data.ContainsKey("Body") ? (string)data.Data["Body"] : null;
                var bodyWithContext = EmailTemplateService.Instance.GetTemplatedBody(UserContextHolder.GetCurrent(), emailTemplateId, body);
                return bodyWithContext;
            }

            // Example: with tags Name and Date and only Name mapped, the pairs sent are (Name,
            // value) and (Date, null).
            var dataPairs = new List<DataPair>();
            foreach (var tag in EmailTemplateTags)
            {
                var value = data.Data.ContainsKey(tag) ? (string)data.Data[tag] : null;
                dataPairs.Add(new DataPair(tag, value));
            }
            var bodyWithTags = EmailTemplateService.Instance.GetTemplatedBodyByTagData(UserContextHolder.GetCurrent(), emailTemplateId, dataPairs.ToArray());
            return bodyWithTags;
        }

        /// <summary>
        /// Fixed banner text at the top of the Email category; the setter discards any value
        /// assigned to it.
        /// </summary>
        [PropertyClassification(new string[] { "Email" }, 1)]
        [ReadonlyEditor, PropertyLabelPosition(ContextPropertyNodeLabelPosition.None)]
        public string WarningText { get => "Your SMTP server may not respect the 'From' setting below."; set { } }

        [PropertyClassification(new string[1]
        {
            "SMTP Settings"
        }, "Use Default SMTP Settings", 0)]
        public virtual bool UseDefaultSMTPServer
        {
            get
            {
                return this.useDefaultSmtp;
            }
            set
            {
                this.useDefaultSmtp = value;
                this.OnPropertyChanged(nameof(UseDefaultSMTPServer));
            }
        }

        /// <summary>
        /// Hidden while UseDefaultSMTPServer is true, since SendEmail only passes it to MailHelper
        /// when the default is off.
        /// </summary>
        [PropertyClassification(new string[1]
        {
            "SMTP Settings"
        }, "SMTP Server Settings", 1)]
        [BooleanPropertyHidden(nameof(UseDefaultSMTPServer), true)]
        public SmtpServerSettings SMTPServer
        {
            get
            {
                return this.smtp;
            }
            set
            {
                this.smtp = value;
                this.OnPropertyChanged(nameof(SMTPServer));
            }
        }

        /// <summary>
        /// When on, an HTML body is passed through StringUtils.CleanupHtml before it is placed in
        /// the message.
        /// </summary>
        [PropertyClassification(new string[1]
        {
            "Settings - Contents"
        }, "Clean Up HTML", 0)]
        public bool CleanupHtml
        {
            get
            {
                return this.cleanupHtml;
            }
            set
            {
                this.cleanupHtml = value;
                this.OnPropertyChanged(nameof(CleanupHtml));
            }
        }

        /// <summary>
        /// When on, CreateEmail skips the non-breaking-space rewrite and the embedding of images as
        /// linked resources.
        /// </summary>
        [PropertyClassification(new string[1]
        {
            "Settings - Contents"
        }, "Send Raw HTML", 1)]
        public bool SendRawHTML
        {
            get
            {
                return this.sendRawHtml;
            }
            set
            {
                this.sendRawHtml = value;
            }
        }

        [PropertyClassification(new string[1]
        {
            "Settings - Contents"
        }, "Email Content Type", 2)]
        public EmailContentType EmailContentType
        {
            get
            {
                // Reports Auto when the stored field is null; CreateEmail checks the field
                // directly to tell the two cases apart.
                return this.emailContentType ?? EmailContentType.Auto;
            }
            set
            {
                this.emailContentType = value;
            }
        }
        
        
        /// <summary>
        /// Hidden in agent flows. The stored value is still read by OutcomeScenarios and SendEmail.
        /// </summary>
        [WritableValue]
        [BooleanPropertyHidden(nameof(IsAgentFlow), true)]
        [PropertyClassification("Email Retry", "Show Fail Path", 0)]
        public bool ShowFailPath
        {
            get
            {
                return showFailPath;
            }
            set
            {
                this.showFailPath = value;
                this.OnPropertyChanged(nameof(ShowFailPath));
            }
        }
        
        [WritableValue]
        [PropertyClassification("Email Retry", "Retry On Fail", 1)]
        public bool RetryOnFail
        {
            get
            {
                return retryOnFail;
            }
            set
            {
                retryOnFail = value;
                OnPropertyChanged(nameof(RetryOnFail));
            }
        }

        [WritableValue]
        [BooleanPropertyHidden("RetryOnFail", false)]
        [PropertyClassification("Email Retry", "Retry Count", 2)]
        public int RetryCount
        {
            get
            {
                return retryCount;
            }
            set
            {
                retryCount = value;
                OnPropertyChanged(nameof(RetryCount));
            }
        }
        
        [WritableValue]
        [BooleanPropertyHidden("RetryOnFail", false)]
        [PropertyClassification("Email Retry", "Retry Delay In Seconds", 3)]
        public int RetryDelayInSeconds
        {
            get
            {
                return retryDelayInSeconds;
            }
            set
            {
                retryDelayInSeconds = value;
                OnPropertyChanged(nameof(RetryDelayInSeconds));
            }
        }

        /// <summary>
        /// Rebuilt on each read, so toggling ShowFailPath changes the outcomes the designer offers
        /// right away.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();
                outcomes.Add(new OutcomeScenarioData(OUTCOME_PATH));
                if (showFailPath)
                {
                    outcomes.Add(new OutcomeScenarioData(ERROR_OUTCOME_PATH, new DataDescription(typeof(string), "Error Message")));
                }
                return outcomes.ToArray();
            }
        }

        /// <summary>
        /// Lists the inputs the step consumes. The body part comes from GetInputDataForBody, so it
        /// is either Body or one input per template tag.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // The bool arguments appear to mark array-valued and optional inputs; To is the
                // only array input here without the fourth flag.
                dataDescriptions.AddRange(new[]
                {
                    new DataDescription(typeof (string), "From"),
                    new DataDescription(typeof (string), "To", true),
                    new DataDescription(typeof (string), "Reply To", true, true),
                    new DataDescription(typeof (string), "CC", true, true),
                    new DataDescription(typeof (string), "BCC", true, true),
                    new DataDescription(typeof (bool), "High Priority", false, true),
                    new DataDescription(typeof (string), "Subject", false, true),
                    new DataDescription(typeof (FileData), "Attachments", true, true),
                });
                
                dataDescriptions.AddRange(GetInputDataForBody());

                // Offered only when the stored content type is null, matching the check
                // CreateEmail performs.
                if (!emailContentType.HasValue)
                {
                    dataDescriptions.Add(new DataDescription(typeof (bool), "Send as Html"));
                }

                // The run-time template name input exists only in normal flows with the dropdown
                // picker turned off.
                if (!IsAgentFlow && !PickEmailTemplate)
                {
                    dataDescriptions.Add(new DataDescription(typeof(string), "Email Template", false, true) { DisplayName = "Email Template Name" });
                }
                return dataDescriptions.ToArray();
            }
        }

        /// <summary>
        /// The local Mapper returns object so that it fits the shared MapTagData signature; the
        /// results are cast back to DataDescription.
        /// </summary>
        private IEnumerable<DataDescription> GetInputDataForBody()
        {
            object Mapper(string s)
            {
                return new DataDescription(typeof(string), s, false, true);
            }

            // Name kept as written; it holds the single Body description used when the template
            // gives no per-tag inputs.
            var noneReplacableOptions = Mapper("Body");

            return MapTagData(noneReplacableOptions, Mapper).Cast<DataDescription>();
        }

        /// <summary>
        /// Shared by the input list and the default mappings. It returns the single default item
        /// unless a template id is set and the template has at least two tags.
        /// </summary>
        private IEnumerable<object> MapTagData(object defaultData, Func<string, object> mapper)
        {
            if (string.IsNullOrEmpty(EmailTemplateId))
            {
                return new object[] { defaultData };
            }

            if (EmailTemplateTags == null || EmailTemplateTags.Length <= 1)
            {
                return new object[] { defaultData };
            }

            // Example: tags Name and Date yield two items built by the mapper, and no Body item
            // appears.
            return EmailTemplateTags.Select(mapper);
        }

        /// <summary>
        /// Initial mappings for a newly placed step. Constants with null values leave From, To and
        /// Subject empty, and the validation flags them until they are filled.
        /// </summary>
        public virtual IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> mappings = new List<IInputMapping>();

                mappings.AddRange(new IInputMapping[]
                {
                    new ConstantInputMapping {InputDataName = "To", Value = null},
                    new ConstantInputMapping {InputDataName = "From", Value = null},
                    new ConstantInputMapping {InputDataName = "Subject", Value = null},
                    new ConstantInputMapping {InputDataName = "Send as Html", Value = false},
                    new ConstantInputMapping {InputDataName = "Email Template", Value = null},
                    new ConstantInputMapping {InputDataName = "High Priority", Value = false},
                    new NullInputMapping {InputDataName = "Reply To"},
                    new NullInputMapping {InputDataName = "CC"},
                    new NullInputMapping {InputDataName = "BCC"},
                    new NullInputMapping {InputDataName = "Attachments"}
                });

                mappings.AddRange(GetDefaultInputsForBody());

                return mappings.ToArray();
            }
        }
        /// <summary>
        /// Mirrors GetInputDataForBody so that every body-related input gets a null constant
        /// mapping.
        /// </summary>
        private IEnumerable<IInputMapping> GetDefaultInputsForBody()
        {
            object Mapper(string s)
            {
                return new ConstantInputMapping { InputDataName = s, Value = null };
            }

            var noneReplacableOptions = Mapper("Body");

            return MapTagData(noneReplacableOptions, Mapper).Cast<IInputMapping>();
        }

        /// <summary>
        /// Entry point for a flow run; CreateEmail may throw a LoggedException before any send is
        /// attempted.
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {
            log.Debug("setting up email");
            MailMessage message = this.CreateEmail(data);
            return SendEmail(message);
        }

        /// <summary>
        /// Starts the retry chain with the full RetryCount as the budget.
        /// </summary>
        private ResultData SendEmail(MailMessage msg)
        {
            return SendEmail(msg, RetryCount);
        }

        /// <summary>
        /// Sends once and, on failure, either recurses with a smaller budget, returns the error
        /// outcome or rethrows.
        /// </summary>
        private ResultData SendEmail(MailMessage msg, int retriesLeft)
        {
            log.Debug("sending email");

            try
            {
                // The same MailMessage object is reused on every retry, so it is built only once.
                if (UseDefaultSMTPServer)
                {
                    MailHelper.SendEmailMessage(msg);
                }
                else
                {
                    MailHelper.SendEmailMessage(msg, SMTPServer);
                }
            }
            catch (Exception e)
            {
                // Each failed attempt calls SendEmail again with one retry fewer, so recursion
                // ends when it reaches zero. With RetryCount 3 the message is
                // tried at most four times.
                if (RetryOnFail && retriesLeft > 0)
                {
                    log.Debug("retrying to send the email");
                    if (RetryDelayInSeconds > 0)
                    {
                        System.Threading.Thread.Sleep(RetryDelayInSeconds * 1000);                      
                    }
                    return SendEmail(msg, retriesLeft - 1);
                }

                // Reached when retries are off or used up. The exception text, stack trace
                // included, becomes the Error Message output.
                if (ShowFailPath)
                {
                    KeyValuePair<string, object> errorMessage = new KeyValuePair<string, object>("Error Message", e.ToString());
                    return new ResultData(ERROR_OUTCOME_PATH, errorMessage);
                }

                // A bare throw keeps the original stack trace, so without a fail path the flow
                // sees the transport exception itself.
                throw;
            }

            return new ResultData(OUTCOME_PATH);
        }

        /// <summary>
        /// Builds the message from inputs and step settings. From and To are checked only after the
        /// body is built, so template lookups run even when those checks later throw.
        /// </summary>
        protected virtual MailMessage CreateEmail(StepStartData data)
        {
            // Indexed without a key check, so a run without a From entry throws at this line.
            string from = (string) data.Data["From"];

            string[] to = (string[]) data.Data["To"] ?? new string[0];
            string subject = data.Data.ContainsKey("Subject") ? (string)data.Data["Subject"] : null;
            // Runs before GetMailMessage so that the template named in the input supplies the id
            // and tags the body is built from.
            if (!pickEmailTemplate) EmailTemplateName = (string)data.Data["Email Template"]; // will set the EmailTemplateId
            string body = GetMailMessage(data);

            if (String.IsNullOrEmpty(from))
                throw new LoggedException("Send Email - 'From' must be specified");

            if (ArrayUtilities.IsEmpty(to))
                throw new LoggedException("Send Email - 'To' must be specified");

            // Decision order: the "Send as Html" input is used only when the stored type is null
            // and the input exists. Then HTML or Plain are taken as set. Auto inspects the body.
            bool useHtml = true;
            if (!this.emailContentType.HasValue && data.ContainsKey("Send as Html"))
            {
                useHtml = (bool) data.Data["Send as Html"];
            }
            else if (this.EmailContentType == EmailContentType.HTML)
            {
                useHtml = true;
            }
            else if (this.EmailContentType == EmailContentType.Plain)
            {
                useHtml = false;
            }
            else
            {
                if (String.IsNullOrEmpty(body))
                {
                    useHtml = false;
                }
                else
                {
                    // Under Auto, "Hi <b>there</b>" gives HTML and "Hi there" gives plain text.
                    // Any body becomes HTML once a template id is set.
                    if (body.Contains("<") && body.Contains(">") || !String.IsNullOrWhiteSpace(EmailTemplateId))
                    {
                        useHtml = true;
                    }
                    else
                    {
                        useHtml = false;
                    }
                }
            }
            
            // Optional inputs fall back to empty arrays or false; a present key holding null is
            // handled later by the null-coalescing loops.
            string[] replyToOptions = data.Data.ContainsKey("Reply To") ? (string[])data.Data["Reply To"] : new string[0];
            string[] ccOptions = data.Data.ContainsKey("CC") ? (string[])data.Data["CC"] : new string[0];
            string[] bccOptions = data.Data.ContainsKey("BCC") ? (string[])data.Data["BCC"] : new string[0];
            var attachments = data.Data.ContainsKey("Attachments") ? (FileData[])data.Data["Attachments"] : new FileData[0];
            bool highPriority = data.Data.ContainsKey("High Priority") ? (bool)data.Data["High Priority"] : false;

            MailMessage msg = new MailMessage();
            
            msg.From.Add(from);
            if (highPriority)
                msg.Priority = MailPriority.High;

            if (to == null)
                to = new string[0];

            foreach (string s in to)
            {
                msg.To.Add(s);
            }

            foreach (string s in ccOptions ?? new string[0])
            {
                msg.CC.Add(s);
            }

            foreach (string s in bccOptions ?? new string[0])
            {
                msg.Bcc.Add(s);
            }

            // The subject is first reduced from HTML to ASCII and then passed to
            // CleanupEmailSubject; a null subject leaves the message subject unset.
            if (subject != null)
            {
                subject = StringUtils.HtmlToAscii(subject, true);
                subject = StringUtils.CleanupEmailSubject(subject);
                msg.Subject = subject;
            }

            // A null body leaves both HTML and text bodies empty.
            if (body != null)
            {
                if (useHtml)
                {
                    if (this.CleanupHtml)
                        body = StringUtils.CleanupHtml(body);

                    msg.BodyHtml = body;

                    // Skipped for raw HTML or a blank body. Otherwise the named entity is swapped
                    // for the numeric form, which HTML defines as the same non-breaking space.
                    if (!SendRawHTML && !string.IsNullOrWhiteSpace(msg.BodyHtml))
                    {
                        msg.BodyHtml = msg.BodyHtml.Replace("&nbsp;", "&#160;");
                        // Only bodies containing an img tag go through image embedding, which may
                        // rewrite BodyHtml again.
                        if (msg.BodyHtml.Contains("<img")) SendEmailStep.LinkImagesAsResources(msg, msg.BodyHtml);
                    }
                }
                else
                    msg.BodyText = body;
            }

            foreach (string s in replyToOptions ?? new string[0])
            {
                msg.ReplyTo.Add(s);
            }

            // Each attachment is wrapped in an in-memory stream, and its FileName becomes the
            // attachment name.
            foreach (FileData file in attachments ?? new FileData[0])
            {
                Rebex.Mail.Attachment fileAttachment = new Rebex.Mail.Attachment(CreateFileStream(file), file.FileName);
                msg.Attachments.Add(fileAttachment);
            }

            return msg;
        }

        /// <summary>
        /// Null contents give an empty stream, so the attachment is sent with zero bytes rather
        /// than failing.
        /// </summary>
        private System.IO.Stream CreateFileStream(FileData file)
        {
            return new System.IO.MemoryStream(file.Contents ?? new byte[0]);
        }

        /// <summary>
        /// Lets MailHelper rewrite the HTML and extract image data. Each image is added as a PNG
        /// linked resource whose content id is the image's file name.
        /// </summary>
        public static void LinkImagesAsResources(Rebex.Mail.MailMessage msg, string sBody)
        {
            try
            {
                FileData[] outImages;
                msg.BodyHtml = MailHelper.BuildImageContents(sBody, out outImages);
                if (outImages != null && outImages.Length > 0)
                {
                    foreach (var image in outImages)
                    {
                        using (var memoryStream = new System.IO.MemoryStream(image.Contents))
                        {
                            msg.Resources.Add(new LinkedResource(memoryStream, "image/png"){ ContentId = (MessageId)image.FileName});
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure here is logged at Info and swallowed, so the email still goes out
                // with whatever BodyHtml was assigned before the exception.
                new Log("FlowStep").Info(ex, "The image resources could not be built and not added to the message");
            }
        }

        #region IDataConsumerMetadataProvider Members

        /// <summary>
        /// Places each input in a dialog category with a sort order. Names not listed fall through
        /// to the tag lookup.
        /// </summary>
        public virtual DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            switch (data.Name)
            {
                case "From":
                    return new DataDescriptionInformation(new[] { "Email" }, 0);
                case "To":
                    return new DataDescriptionInformation(new[] { "Email" }, 1);
                case "Reply To":
                    return new DataDescriptionInformation(new[] { "Email - Addressing" }, 2);
                case "CC":
                    return new DataDescriptionInformation(new[] { "Email - Addressing" }, 3);
                case "BCC":
                    return new DataDescriptionInformation(new[] { "Email - Addressing" }, 4);
                case "Subject":
                    return new DataDescriptionInformation(new[] { "Email" }, 6);
                case "High Priority":
                    return new DataDescriptionInformation(new[] { "Email" }, 5);
                case "Send as Html":
                    return new DataDescriptionInformation(new[] { "Settings - Contents" }, 9);
                case "Body":
                    return new DataDescriptionInformation(new[] { "Email" }, 7);
                case "Attachments":
                    return new DataDescriptionInformation(new[] { "Email" }, 8);

                case "Email Template":
                    return new DataDescriptionInformation(new[] { "Settings - Contents" }, 1);

                default:
                    return GetDataDescriptionInfoForBody(data.Name);
            }
        }

        /// <summary>
        /// Gives per-tag body inputs the Email - Body category. It returns null for blank names,
        /// when no template is set, or for names that are not among the current tags.
        /// </summary>
        private DataDescriptionInformation GetDataDescriptionInfoForBody(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (EmailTemplateId == null)
            {
                return null;
            }

            if (EmailTemplateTags == null || !EmailTemplateTags.Contains(name))
            {
                return null;
            }

            return new DataDescriptionInformation(new[] { "Email - Body" }, 7);
        }

        #endregion

        /// <summary>
        /// Pre-fills mappings from creation info of the matching type and ignores any other kind of
        /// info. It requires the step to be attached to a FlowStep already.
        /// </summary>
        public void Handle(StepCreationInfo rawInfo)
        {
            if (!(rawInfo is SendEmailStepCreationInfo info))
            {
                return;
            }

            if (this.FlowStep == null)
            {
                throw new InvalidOperationException("This step is not yet linked with a flow step.");
            }

            if (!string.IsNullOrWhiteSpace(info.From))
            {
                this.FlowStep.AddInputMapping(this.CreateMapping("From", info.From));
            }

            if (!string.IsNullOrWhiteSpace(info.To))
            {
                // To is an array input, so the single address is wrapped in a one-element array
                // and mapped as an ArrayInputMapping.
                this.FlowStep.AddInputMapping(this.CreateMapping("To", new[] { info.To }));
            }

            if (!string.IsNullOrWhiteSpace(info.Subject))
            {
                this.FlowStep.AddInputMapping(this.CreateMapping("Subject", info.Subject));
            }

            // Body is always a constant; unlike From, To and Subject, it gets no "flow: "
            // handling.
            if (!string.IsNullOrWhiteSpace(info.Body))
            {
                this.FlowStep.AddInputMapping(new ConstantInputMapping
                {
                    InputDataName = "Body",
                    Value = info.Body,
                });
            }
        }

        /// <summary>
        /// Builds one sub-mapping per non-blank item. A null or empty array, or one holding only
        /// blanks, gives an array mapping with no sub-mappings.
        /// </summary>
        private IInputMapping CreateMapping(string dataName, string[] value)
        {
            List<IInputMapping> subMappings = new List<IInputMapping>();
            if (value != null && value.Length > 0)
            {
                foreach (string item in value)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        subMappings.Add(this.CreateMapping(dataName, item));
                    }
                }
            }

            return new ArrayInputMapping
            {
                InputDataName = dataName,
                SubMappings = subMappings.ToArray(),
            };
        }

        /// <summary>
        /// A value such as "flow: Customer" becomes a SelectValueInputMapping on "Customer". Any
        /// other text becomes a constant.
        /// </summary>
        private IInputMapping CreateMapping(string dataName, string value)
        {
            if (value.StartsWith("flow: "))
            {
                value = value.Substring("flow: ".Length);
                return new SelectValueInputMapping(dataName, value, (AbstractFlowStep)this.FlowStep);
            }

            return new ConstantInputMapping
            {
                InputDataName = dataName,
                Value = value
            };
        }

        /// <summary>
        /// Raises fatal issues for To, From, Body and Subject, but only when they are mapped as
        /// constants; other mapping kinds are not checked. With no FlowStep it returns an empty
        /// array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issuesList = new List<ValidationIssue>();

            if (this.FlowStep != null)
            {
                var inputMappings = this.FlowStep.InputMapping;
                var toInput = inputMappings.FirstOrDefault(im => im.InputDataName == "To");
                // To is empty when its constant is null or an array of length zero.
                if (toInput != null && toInput is ConstantInputMapping)
                {
                    var constantInput = toInput as ConstantInputMapping;
                    bool valueIsPopulated = true;
                    if (constantInput.Value == null)
                    {
                        valueIsPopulated = false;
                    }
                    else if (constantInput.Value is System.Array && (constantInput.Value as System.Array).Length == 0)
                    {
                        valueIsPopulated = false;
                    }

                    if (!valueIsPopulated)
                    {
                        issuesList.Add(new ValidationIssue(this, "To must be specified", string.Empty, BreakLevel.Fatal, "To"));
                    }
                }

                // From, Body and Subject count as empty when the constant is null or its ToString
                // is blank.
                var fromInput = inputMappings.FirstOrDefault(im => im.InputDataName == "From");
                if (fromInput != null && fromInput is ConstantInputMapping)
                {
                    var constantInput = fromInput as ConstantInputMapping;
                    bool valueIsPopulated = true;
                    if (constantInput.Value == null)
                    {
                        valueIsPopulated = false;
                    }
                    else if (string.IsNullOrWhiteSpace(constantInput.Value.ToString()))
                    {
                        valueIsPopulated = false;
                    }

                    if (!valueIsPopulated)
                    {
                        issuesList.Add(new ValidationIssue(this, "From must be specified", string.Empty, BreakLevel.Fatal, "From"));
                    }
                }

                // When a template supplies per-tag inputs there is no Body mapping, so this check
                // does not apply.
                var bodyInput = inputMappings.FirstOrDefault(im => im.InputDataName == "Body");
                if (bodyInput != null && bodyInput is ConstantInputMapping)
                {
                    var constantInput = bodyInput as ConstantInputMapping;
                    bool valueIsPopulated = true;
                    if (constantInput.Value == null)
                    {
                        valueIsPopulated = false;
                    }
                    else if (string.IsNullOrWhiteSpace(constantInput.Value.ToString()))
                    {
                        valueIsPopulated = false;
                    }

                    if (!valueIsPopulated)
                    {
                        issuesList.Add(new ValidationIssue(this, "Body must be specified", string.Empty, BreakLevel.Fatal, "Body"));
                    }
                }


                // Besides validating, this step renames a "Password" sub-mapping under an "SMTP
                // Server" build mapping to "EncryptedPassword" in place.
                var smtpPwdInput = inputMappings?.FirstOrDefault(x => x.InputDataName == "SMTP Server");
                if (smtpPwdInput != null && smtpPwdInput is BuildDataInputMapping)
                {
                    var dataInput = (BuildDataInputMapping) smtpPwdInput;
                    if (dataInput.SubMappings != null)
                    {
                        var smtpPwdSubInput = dataInput.SubMappings.FirstOrDefault(x => x.InputDataName == "Password");
                        if (smtpPwdSubInput != null)
                        {
                            smtpPwdSubInput.InputDataName = "EncryptedPassword";
                        }
                    }
                    
                }
                
                var subjectInput = inputMappings.FirstOrDefault(im => im.InputDataName == "Subject");
                if (subjectInput != null && subjectInput is ConstantInputMapping)
                {
                    var constantInput = subjectInput as ConstantInputMapping;
                    bool valueIsPopulated = true;
                    if (constantInput.Value == null)
                    {
                        valueIsPopulated = false;
                    }
                    else if (string.IsNullOrWhiteSpace(constantInput.Value.ToString()))
                    {
                        valueIsPopulated = false;
                    }

                    if (!valueIsPopulated)
                    {
                        issuesList.Add(new ValidationIssue(this, "Subject must be specified", string.Empty, BreakLevel.Fatal, "Subject"));
                    }
                }
            }

            return issuesList.ToArray();
        }

        /// <summary>
        /// Reports the template as a Document usage so that other code can track the dependency. It
        /// returns null, not an empty array, when no template is set.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(EmailTemplateId))
            {
                return new ElementUsageData[]
                {
                    new ElementUsageData()
                    {
                        ToEntityId = EmailTemplateId,
                        Role = ElementUsageRole.Document,
                    },
                };
            }

            return null;
        }

        /// <summary>
        /// False when the step is not yet attached to a flow. It drives the hidden-property
        /// attributes for template selection and the fail path.
        /// </summary>
        protected bool IsAgentFlow => Flow != null && Flow.IsAgentFlow;

        public SendEmailStep()
        {
        }
    }
}

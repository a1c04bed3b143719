using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form;
using TorveNor.Design.Form.FormHost;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// The BaseFormStep step shows a registered Form, in session or through an assignment, and
    /// manages its display on different user interfaces.
    /// </summary>
    [Writable]
    [CategoryInDialog(new[] { "Form Setup" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Form Background" }, Collapsed = true, InDialog = false)]
    public abstract class BaseFormStep : BaseAssignmentStep, IDataConsumerMetadataProvider, IElementLinkProvider
    {
        /// <summary>
        /// The input name for the title of the Form.
        /// </summary>
        const string INPUT_TITLE_NAME = "Title";

        ElementRegistration tablet;
        ElementRegistration mobile;


        [WritableValue]
        private string registrationId;

        /// <summary>
        /// The subject of the assignment email, and of the email sent when a reply does not match
        /// any response path.
        /// </summary>
        [WritableValue]
        protected string emailSubject;

        [WritableValue]
        protected string subjectResponseDoesNotMatch;

        /// <summary>
        /// The id of the Form this step shows.
        /// </summary>
        [PropertyHidden]
        public virtual string RegistrationId
        {
            get
            {
                return registrationId;
            }
            set
            {
                // Setting the same id again does nothing, so no change events fire.
                if (registrationId == value) return;
                registrationId = value;
                OnPropertyChanged(nameof(RegistrationId));
                OnPropertyChanged(nameof(InputData));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        [PropertyClassification(new[] { "Email" }, "Email Subject", 6)]
        [BooleanPropertyHidden(nameof(AssignedAndHandledViaEmail), false)]
        public string EmailSubject
        {
            get { return emailSubject; }
            set
            {
                emailSubject = value;
                OnPropertyChanged(nameof(EmailSubject));
            }
        }

        [PropertyClassification(new[] { "Email", "Email Response Handling" }, "Subject When Response Does Not Match", 7)]
        [BooleanPropertyHidden(nameof(SendMergeEmail), false)]
        public string SubjectResponseDoesNotMatch
        {
            get { return subjectResponseDoesNotMatch; }
            set
            {
                subjectResponseDoesNotMatch = value;
                OnPropertyChanged(nameof(SubjectResponseDoesNotMatch));
            }
        }

        // The registration of the shown form, cached while its id still matches.
        ElementRegistration form;

        private ElementRegistration GetFormRegistration()
        {
            if (string.IsNullOrEmpty(registrationId))
            {
                return null;
            }
            if (form != null && form.ComponentRegistrationId == registrationId)
            {
                return form;
            }
            form = elORM.Fetch(registrationId);
            return form;
        }

        [WritableValue]
        FormHostType formHostType = FormHostType.Dialog;

        /// <summary>
        /// Where the form opens when the flow starts with it.
        /// </summary>
        [PropertyClassification(new[] { "Form Setup" }, "Form Host", 0)]
        public FormHostType FormHostType
        {
            get { return formHostType; }
            set
            {
                formHostType = value;
                OnPropertyChanged(nameof(FormHostType));
            }
        }

        // Lists every form this step refers to, so the main, mobile and tablet forms can be
        // tracked as usages. Empty ids are left out.
        public ElementUsageData[] GetElementUsages()
        {
            List<ElementUsageData> usages = new List<ElementUsageData>();
            if(!string.IsNullOrEmpty(RegistrationId)){
                usages.Add(new ElementUsageData(){ Role = ElementUsageRole.Form, ToEntityId = RegistrationId });
            }
            if(!string.IsNullOrEmpty(MobileFormId)){
                usages.Add(new ElementUsageData(){ Role = ElementUsageRole.MobileForm, ToEntityId = MobileFormId });
            }
            if(!string.IsNullOrEmpty(TabletFormId)){
                usages.Add(new ElementUsageData(){ Role = ElementUsageRole.TabletForm, ToEntityId = TabletFormId });
            }
            return usages.ToArray();
        }


        /// <summary>
        /// Gets the input data for the step.
        /// </summary>
        /// <value>
        /// The input data.
        /// </value>
        [PropertyHidden]
        public override DataDescription[] InputData
        {
            get
            {
                // A null base input list is treated as empty.
                var input = new List<DataDescription>(base.InputData ?? new DataDescription[0]);
                if (GetFormRegistration() != null && GetFormRegistration().InputData != null)
                {
                    input.AddRange(GetFormRegistration().InputData.Where(id => input.All(li => li.Name != id.Name)));
                }
                if (FormTitleSource == FormTitleSource.TitleFromFlow)
                {
                    input.Add(new DataDescription(typeof (string), INPUT_TITLE_NAME, false, false, false));
                }
                if (GetTabletRegistration() != null && GetTabletRegistration().InputData != null)
                {
                    // Input names must stay unique. A tablet input whose name already exists, such
                    // as the flow-supplied Title or a base input, is skipped, and the earlier
                    // entry wins.
                    var deduped = GetTabletRegistration().InputData.Where(id => input.All(li => li.Name != id.Name));
                    input.AddRange(deduped);
                }
                if (GetMobileRegistration() != null && GetMobileRegistration().InputData != null)
                {
                    // The mobile form is merged after the tablet form, so on a name clash the
                    // tablet definition is kept.
                    var deduped = GetMobileRegistration().InputData.Where(id => input.All(li => li.Name != id.Name));
                    input.AddRange(deduped);
                }
                return input.ToArray();
            }
        }

        /// <summary>
        /// Gets the scenarios that are available for Exit Points.
        /// </summary>
        /// <value>
        /// The outcome scenarios.
        /// </value>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get 
            {
                // The form's own outcomes come first, then the paths chosen without the form.
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>(GetFormRegistration()?.OutcomeData ?? new OutcomeScenarioData[0]);
                foreach (NonFormResponsePath path in (ExtraResponsePaths ?? new NonFormResponsePath[0]).Concat(EmailResponsePaths ?? new NonFormResponsePath[0]))
                {
                    if (!string.IsNullOrEmpty(path.OutcomeName) && scenarios.All(o => o.ExitPointName != path.OutcomeName))
                        scenarios.Add(BuildOutcomeScenarioForEmailResponsePath(path));
                }
                foreach (DefaultCustomFormStepOutcome outcome in AutoCompleteOutcomes)
                {
                    if (!string.IsNullOrEmpty(outcome.Name) && scenarios.All(o => o.ExitPointName != outcome.Name))
                        scenarios.Add(new OutcomeScenarioData(outcome.Name, (outcome.Parameters ?? new FlowInputDataDescription[0]).Select(p => p.ToDataDescription()).ToArray()));
                }
                if(GetTabletRegistration() != null && GetTabletRegistration().OutcomeData != null){
                    // Tablet and mobile outcomes are prefixed rather than deduplicated, so an exit
                    // point present on both forms gives two separate scenarios. For example,
                    // "Done" becomes "Tablet - Done" and "Mobile - Done".
                    scenarios.AddRange(GetTabletRegistration().OutcomeData.Select(dd => new OutcomeScenarioData("Tablet - " + dd.ExitPointName, dd.OutputData)));
                }
                if (GetMobileRegistration() != null && GetMobileRegistration().OutcomeData != null)
                {
                    scenarios.AddRange(GetMobileRegistration().OutcomeData.Select(dd => new OutcomeScenarioData("Mobile - " + dd.ExitPointName, dd.OutputData)) );
                }
                return scenarios.ToArray();
            }
        }


        // Caches the fetched registration and reuses it while its id still matches the current
        // tablet form id. When the id changes, it is fetched again. An empty id gives null without
        // fetching.
        private ElementRegistration GetTabletRegistration()
        {
            if(string.IsNullOrEmpty(tabletFormId)){
                return null;
            }
            if(tablet != null && tablet.ComponentRegistrationId == tabletFormId){
                return tablet;
            }
            // The result of the fetch, which may be null, is cached as it is. A null result is
            // fetched again on the next call, since the cache check requires a non-null value.
            tablet = elORM.Fetch(tabletFormId);
            return tablet;
        }
        // Same caching rule as the tablet registration, keyed on the mobile form id.
        private ElementRegistration GetMobileRegistration()
        {
            if(string.IsNullOrEmpty(mobileFormId)){
                return null;
            }
            if(mobile != null && mobile.ComponentRegistrationId == mobileFormId){
                return mobile;
            }
            mobile = elORM.Fetch(mobileFormId);
            return mobile;
        }


        // The log is used to warn when the flow does not pass the Title input.
        Log log = new Log("FlowStep");

        /// <summary>
        /// The form title source.
        /// </summary>
        [WritableValue]
        FormTitleSource formTitleSource;
        /// <summary>
        /// The title of the Form.
        /// </summary>
        [WritableValue]
        string formTitle;
        /// <summary>
        /// The style of the Form's title bar, set for all forms of the flow by the Set Forms Title
        /// Style action.
        /// </summary>
        [WritableValue]
        FormTitleSettings titleSettings;
        /// <summary>
        /// The size for the Form when opened in a new Browser or Windows Forms Window.
        /// </summary>
        [WritableValue]
        SizeType formSizeInOwnWindow = SizeType.DesignerSize;
        /// <summary>
        /// The size of the Form when opened in a sub dialog.
        /// </summary>
        [WritableValue]
        SizeType formSizeInSubDialog = SizeType.DesignerSize;
        /// <summary>
        /// A value indicating whether the Form may not be resized.
        /// </summary>
        [WritableValue]
        bool doNotAllowResize;
        /// <summary>
        /// Whether or not to set own window size only if not specified
        /// </summary>
        [WritableValue]
        bool ownWindowSizeIfNotSpecified = true;
        /// <summary>
        /// The width of the Own Window
        /// </summary>
        [WritableValue]
        int ownWindowWidth = 800;
        /// <summary>
        /// The height of the Own Window
        /// </summary>
        [WritableValue]
        int ownWindowHeight = 600;
        /// <summary>
        /// Whether or not to set sub dialog size only if not specified
        /// </summary>
        [WritableValue]
        bool subDialogSizeIfNotSpecified = true;
        /// <summary>
        /// The width of the Sub Dialog
        /// </summary>
        [WritableValue]
        int subDialogWidth = 800;
        /// <summary>
        /// The height of the Sub Dialog
        /// </summary>
        [WritableValue]
        int subDialogHeight = 600;
        /// <summary>
        /// Where to render dialog
        /// </summary>
        [WritableValue]
        FormPositionType subDialogPosition;
        [WritableValue]
        string mobileFormId;
        [WritableValue]
        string tabletFormId;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFormStep"/> class.
        /// </summary>
        public BaseFormStep()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFormStep"/> class.
        /// </summary>
        /// <param name="formId">The form id.</param>
        public BaseFormStep(string formId)
            : this(formId, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFormStep"/> class.
        /// </summary>
        /// <param name="formId">The form id.</param>
        /// <param name="avoidRefreshingRegistration">if set to <c>true</c> [avoid refreshing registration].</param>
        public BaseFormStep(string formId, bool avoidRefreshingRegistration)
        {
            // The id is stored as given either way; the form's data is read when it is first needed.
            this.registrationId = formId;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFormStep"/> class.
        /// </summary>
        /// <param name="formData">The form data.</param>
        public BaseFormStep(ElementRegistration formData)
            : this(formData.ComponentRegistrationId)
        {
        }


        /// <summary>
        /// Gets or sets the form title source.
        /// </summary>
        /// <value>
        /// The form title source.
        /// </value>
        [PropertyClassification(new[] { "Step Information" }, "Form Title Source", 100)]
        public FormTitleSource FormTitleSource
        {
            get
            {
                return formTitleSource;
            }
            // Changing the title source adds or removes the Title input, so InputData is also
            // reported as changed.
            set
            {
                formTitleSource = value;
                OnPropertyChanged("FormTitleSource");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// Gets or sets the title of the form.
        /// </summary>
        /// <value>
        /// The form title.
        /// </value>
        [PropertyClassification(new[] { "Step Information" }, "Form Title", 101)]
        [PropertyHiddenByValue("FormTitleSource", FormTitleSource.SpecifyTitle, false)]
        public string FormTitle
        {
            get
            {
                return formTitle;
            }
            set
            {
                formTitle = value;
                OnPropertyChanged("FormTitle");
            }
        }

        /// <summary>
        /// Gets or sets whether or not to resize own window only if size isn't already set
        /// </summary>
        /// <value>
        /// Whether the own window size is applied only if not specified.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Own Window" }, "Only if size is not set in Form Host", 10)]
        public bool OwnWindowSizeIfNotSpecified
        {
            get
            {
                return ownWindowSizeIfNotSpecified;
            }
            set
            {
                ownWindowSizeIfNotSpecified = value;
                OnPropertyChanged("OwnWindowSizeIfNotSpecified");
            }
        }

        /// <summary>
        /// Gets or sets the size for the window if it is opened in its own window.
        /// </summary>
        /// <value>
        /// The size of the form in own window.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Own Window" }, "Size Type", 1)]
        public SizeType FormSizeInOwnWindow
        {
            get
            {
                return formSizeInOwnWindow;
            }
            set
            {
                formSizeInOwnWindow = value;
                OnPropertyChanged("FormSizeInOwnWindow");
            }
        }

        /// <summary>
        /// Gets or sets the width of own window
        /// </summary>
        /// <value>
        /// The width of own window.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Own Window" }, "Width", 2)]
        [PropertyHiddenByValue("FormSizeInOwnWindow", SizeType.SpecifiedSize, false)]
        public int OwnWindowWidth
        {
            get
            {
                return ownWindowWidth;
            }
            set
            {
                ownWindowWidth = value;
                OnPropertyChanged("OwnWindowWidth");
            }
        }

        /// <summary>
        /// Gets or sets the height of the window if it is opened in its own window.
        /// </summary>
        /// <value>
        /// The height of the window in own window.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Own Window" }, "Height", 3)]
        [PropertyHiddenByValue("FormSizeInOwnWindow", SizeType.SpecifiedSize, false)]
        public int OwnWindowHeight
        {
            get
            {
                return ownWindowHeight;
            }
            set
            {
                ownWindowHeight = value;
                OnPropertyChanged("OwnWindowHeight");
            }
        }

        /// <summary>
        /// Gets or sets whether or not to resize sub dialog if size isn't already set
        /// </summary>
        /// <value>
        /// Whether the sub dialog size is applied only if not specified.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Sub Dialog" }, "Only if size is not set in Form Host", 10)]
        public bool SubDialogSizeIfNotSpecified
        {
            get
            {
                return subDialogSizeIfNotSpecified;
            }
            set
            {
                subDialogSizeIfNotSpecified = value;
                OnPropertyChanged("SubDialogSizeIfNotSpecified");
            }
        }

        // Unlike the other setters, setting this id raises no change notification. The cached
        // mobile registration is refreshed only on its next lookup, when the id no longer matches.
        public virtual string MobileFormId
        {
            get { return mobileFormId; }
            set { mobileFormId = value; }
        }

        // Setting this id raises no change notification. The cached tablet registration is
        // refetched on its next lookup because its id no longer matches.
        public virtual string TabletFormId
        {
            get { return tabletFormId; }
            set { tabletFormId = value; }
        }

        /// <summary>
        /// Gets or sets the size for the form if it is opened in a sub dialog.
        /// </summary>
        /// <value>
        /// The size of the form in sub dialog.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Sub Dialog" }, "Size Type", 1)]
        public SizeType FormSizeInSubDialog
        {
            get
            {
                return formSizeInSubDialog;
            }
            set
            {
                formSizeInSubDialog = value;
                OnPropertyChanged("FormSizeInSubDialog");
            }
        }

        /// <summary>
        /// Gets or sets the width of the sub dialog
        /// </summary>
        /// <value>
        /// The width of the sub dialog.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Sub Dialog" }, "Width", 2)]
        [PropertyHiddenByValue("FormSizeInSubDialog", SizeType.SpecifiedSize, false)]
        public int SubDialogWidth
        {
            get
            {
                return subDialogWidth;
            }
            set
            {
                subDialogWidth = value;
                OnPropertyChanged("SubDialogWidth");
            }
        }

        /// <summary>
        /// Gets or sets the height of the sub dialog.
        /// </summary>
        /// <value>
        /// The height of the sub dialog.
        /// </value>
        [PropertyClassification(new[] { "Form Setup", "Sub Dialog" }, "Height", 3)]
        [PropertyHiddenByValue("FormSizeInSubDialog", SizeType.SpecifiedSize, false)]
        public int SubDialogHeight
        {
            get
            {
                return subDialogHeight;
            }
            set
            {
                subDialogHeight = value;
                OnPropertyChanged("SubDialogHeight");
            }
        }

        [PropertyClassification(10, "Sub Dialog Position", new[] { "Form Setup", "Sub Dialog" })]
        public FormPositionType SubDialogPosition
        {
            get
            {
                return subDialogPosition;
            }
            set
            {
                // An unchanged value returns early, so no change notification is raised.
                if (subDialogPosition == value)
                {
                    return;
                }
                subDialogPosition = value;
                OnPropertyChanged("SubDialogPosition");
            }
        }

        /// <summary>
        /// Gets or sets whether or not the form is resizable.
        /// </summary>
        /// <value>
        /// Whether or not the form is resizable.
        /// </value>
        [PropertyClassification(new[] { "Form Setup" }, "Do Not Allow Resize", 4)]
        public bool DoNotAllowResize
        {
            get
            {
                return doNotAllowResize;
            }
            set
            {
                doNotAllowResize = value;
                OnPropertyChanged("DoNotAllowResize");
            }
        }


        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public string GetTitle(IDictionary<string, object> data)
        {
            // With no title source, null is returned, and SetupInstruction also clears
            // OverrideFormTitle, so the form keeps its own title.
            if (formTitleSource == FormTitleSource.UseFormTitle)
            {
                return null;
            }
            if (formTitleSource == FormTitleSource.SpecifyTitle)
            {
                return FormTitle;
            }
            // A missing Title input is logged and gives null instead of throwing. A value that is
            // present but not a string also gives null, through the as cast.
            if(!data.ContainsKey(INPUT_TITLE_NAME)){
                log.Warn(string.Format("input '{0}' was not passed in", INPUT_TITLE_NAME));
                return null;
            }
            return data[INPUT_TITLE_NAME] as string;
        }

        /// <summary>
        /// Sets up the instruction.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <param name="data">The data.</param>
        protected void SetupInstruction(BaseFormInSessionInstruction instruction, IDictionary<string, object> data)
        {
            // A null title from a flow source still leaves OverrideFormTitle set to true, so the
            // form title may be replaced with null.
            instruction.OverrideFormTitle = FormTitleSource != FormTitleSource.UseFormTitle;
            instruction.FormTitle = GetTitle(data);
            instruction.TitleSettings = titleSettings;
            instruction.SizeTypeInOwnWindow = FormSizeInOwnWindow;
            instruction.SizeTypeInSubDialog = FormSizeInSubDialog;
            instruction.SubDialogWidth = SubDialogWidth;
            instruction.SubDialogHeight = SubDialogHeight;
            instruction.OwnWindowWidth = OwnWindowWidth;
            instruction.OwnWindowHeight = OwnWindowHeight;
            instruction.OwnWindowSetSizeOnlyIfNotSpecified = OwnWindowSizeIfNotSpecified;
            instruction.SubDialogSetSizeOnlyIfNotSpecified = SubDialogSizeIfNotSpecified;
            instruction.DoNotAllowResize = DoNotAllowResize;
            instruction.SubDialogPositionType = SubDialogPosition;
            // The forward walk for preloading runs each time an instruction is set up.
            instruction.PreloadFormList = GetPreloadFormList(data);
        }

        // Walks the flow forward from this step and returns the forms of the next form steps, so
        // the Form Host can load them early. Only non-form steps are pushed for further walking,
        // so the search stops at the first form step on each path. Each form id appears at most
        // once, even when several paths reach it.
        PreloadFormInformation[] GetPreloadFormList(IDictionary<string, object> data)
        {
            var rtn = new List<PreloadFormInformation>();


            // The visited list guards against cycles in the flow graph. Without it a loop between
            // non-form steps would keep pushing the same steps forever.
            Stack<FlowStep> stepsToLook = new Stack<FlowStep>();
            List<FlowStep> visitedSteps = new List<FlowStep>();
            stepsToLook.Push(FlowStep);
            while (stepsToLook.Count != 0)
            {
                FlowStep top = stepsToLook.Pop();
                // A step can be pushed more than once before it is popped, so the visited check is
                // repeated here as well as before the push.
                if (!visitedSteps.Contains(top))
                {
                    visitedSteps.Add(top);
                    // A null result means the step has no outbound connections, and it adds
                    // nothing.
                    var outboundConnections = Flow.GetOutboundConnectionsFromStep(top);
                    if (outboundConnections != null)
                    {
                        foreach (var connection in outboundConnections)
                        {
                            FlowStep nextStep = connection.ToStep;
                            if (nextStep != null && nextStep.WrappedStep != null && !visitedSteps.Contains(nextStep))
                            {
                                if (nextStep.WrappedStep is FormWrapperStep)
                                {
                                    //only static formIds can be preloaded, not formIds that are input into the step
                                    if (!string.IsNullOrEmpty((nextStep.WrappedStep as FormWrapperStep).RegistrationId))
                                    {
                                        var formId = (nextStep.WrappedStep as FormWrapperStep).RegistrationId;
                                        // A form step can be reached by more than one connection,
                                        // so the id is added only the first time.
                                        if (!rtn.Any(i => i.FormId == formId))
                                        {
                                            // The timestamp stays null when the registration
                                            // cannot be read or is not found. The entry is still
                                            // added, so the form id is preloaded without a
                                            // timestamp.
                                            long? lastModified = null;
                                            try
                                            {
                                                var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), formId, false);
                                                if (reg != null)
                                                {
                                                    // The timestamp is the registration's modified date
                                                    // in ticks. Its use is left to the receiver, which
                                                    // can compare it with a cached copy.
                                                    lastModified = reg.ModifiedDate.Ticks;
                                                }
                                            }
                                            catch
                                            {
                                                //if the form registration doesn't exist or there is a problem, just let it be and the Form Host will deal with it
                                            }
                                            rtn.Add(new PreloadFormInformation { FormId = formId, TimeStamp = lastModified });
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-form steps are only passed through here, while the walk
                                    // keeps looking for the next form step behind them.
                                    stepsToLook.Push(nextStep);
                                }
                            }
                        }
                    }
                }
            }

            return rtn.ToArray();

        }

        /// <summary>
        /// The instruction that shows the form in the current session, with the step data as the
        /// form's data and the display settings of this step.
        /// </summary>
        protected override FlowExecutionStateInstruction CreateStepInstruction(StepStartData data)
        {
            NextFormInSessionInstruction instruction = new NextFormInSessionInstruction(data.FlowTrackingID, data.StepTrackingID, RegistrationId,
                data.DataValues.Select(kv => new DataPair(kv.Key, kv.Value)).ToArray());
            SetupInstruction(instruction, data.Data);
            InitalizeFormSessionInfo(instruction);
            return instruction;
        }

        /// <summary>
        /// Opens a form session for the instruction's form and keeps its id on the instruction.
        /// </summary>
        /// <summary>
        /// Gives every form step of the flow the title settings and stores the flow.
        /// </summary>
        public static void SetTitleSettings(ElementRegistration flowRegistration, FormTitleSettings settings)
        {
            TorveNor.Design.Flow.Flow flow = flowRegistration.CreateObject<TorveNor.Design.Flow.Flow>();
            if (flow == null)
            {
                return;
            }
            foreach (FlowStep step in flow.GetStepsOfType(typeof(BaseFormStep)))
            {
                ((BaseFormStep)step.WrappedStep).titleSettings = settings;
            }
            flowRegistration.SetData(TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow));
            ConfigurationStorageService.Instance.Save(UserContextHolder.GetCurrent(), flowRegistration);
        }

        public static void InitalizeFormSessionInfo(IFormSessionInfoBasedInstruction instruction)
        {
            if (instruction == null)
            {
                return;
            }
            FormSessionInfoData session = FormService.RegisterFormSession(instruction as FlowExecutionStateInstruction);
            instruction.FormSessionId = session.FormSessionInfoID;
        }

        /// <summary>
        /// A form step needs its form picked, and the picked form must exist.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(RegistrationId))
            {
                issues.Add(new ValidationIssue(this, "No form selected.", "", BreakLevel.Fatal, nameof(RegistrationId)));
            }
            else if (GetFormRegistration() == null)
            {
                issues.Add(new ValidationIssue(this, $"Form not found for id ={RegistrationId}", "", BreakLevel.Warning, nameof(RegistrationId)));
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Gets the data description information.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public virtual DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            // Only the Title input gets display information. For every other input this returns
            // null.
            if (data.Name == INPUT_TITLE_NAME)
            {
                return new DataDescriptionInformation(new[] { "Form Title" }, 42);
            }
            return null;
        }

        // The ORM instance is shared across all steps of this type.
        static ORM<ElementRegistration> elORM = new ORM<ElementRegistration>();
    }
}

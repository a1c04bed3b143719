using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base for steps that show a form kept outside the platform: the step sends the form's
    /// handler URL and data, and the form completes the step by calling back the callback URL
    /// with an outcome path.
    /// </summary>
    [Writable]
    public abstract class AbstractCustomFormStep : BaseAssignmentStep, IValidationSource
    {
        /// <summary>
        /// The input that holds the URL of the form.
        /// </summary>
        public const string HANDLER_URL_NAME = "Url";

        /// <summary>
        /// The input that names the parameter under which the form gets the callback URL, when
        /// the step sets a custom callback parameter name.
        /// </summary>
        public const string CALLBACK_PARAM_NAME_INPUT = "Callback URL Parameter Name";

        /// <summary>
        /// The page of the server that completes the step from the form's post.
        /// </summary>
        public const string CALLBACK_HANDLER = "PostCustomFormDataToFlow";

        [WritableValue]
        private PlaceholderData[] dataDefinitions;

        [WritableValue]
        private ReturnUrlType returnUrlType = ReturnUrlType.Html;

        [WritableValue]
        private bool setCustomCallbackParamName;

        [WritableValue]
        private bool urlEncodeCallbackURL;

        [WritableValue]
        private bool openInNewWindow;

        [WritableValue]
        private bool formBased;

        [WritableValue]
        private string serviceName;

        [WritableValue]
        private bool generateServiceForStep;

        /// <summary>
        /// The data the form is sent, besides the handler URL.
        /// </summary>
        [PropertyClassification(10, "Data", "Inputs")]
        [LinkArrayEditor()]
        public virtual PlaceholderData[] DataDefinitions
        {
            get { return dataDefinitions ?? new PlaceholderData[0]; }
            set
            {
                dataDefinitions = value;
                OnPropertyChanged(nameof(DataDefinitions));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(20, "Return Url Type", "Inputs")]
        public virtual ReturnUrlType ReturnUrlType
        {
            get { return returnUrlType; }
            set
            {
                returnUrlType = value;
                OnPropertyChanged(nameof(ReturnUrlType));
            }
        }

        [PropertyClassification(30, "Set Custom Callback Parameter Name", "Inputs")]
        public virtual bool SetCustomCallbackParamName
        {
            get { return setCustomCallbackParamName; }
            set
            {
                setCustomCallbackParamName = value;
                OnPropertyChanged(nameof(SetCustomCallbackParamName));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(32, "URL Encode Callback URL", "Inputs")]
        public virtual bool URLEncodeCallbackURL
        {
            get { return urlEncodeCallbackURL; }
            set
            {
                urlEncodeCallbackURL = value;
                OnPropertyChanged(nameof(URLEncodeCallbackURL));
            }
        }

        [PropertyClassification(40, "Open In New Window", "Inputs")]
        public virtual bool OpenInNewWindow
        {
            get { return openInNewWindow; }
            set
            {
                openInNewWindow = value;
                OnPropertyChanged(nameof(OpenInNewWindow));
            }
        }

        [PropertyClassification(5, "External System is Form Based", "Inputs")]
        public virtual bool FormBased
        {
            get { return formBased; }
            set
            {
                formBased = value;
                OnPropertyChanged(nameof(FormBased));
            }
        }

        [PropertyClassification(60, "Generate Service", "Inputs")]
        public virtual bool GenerateServiceForStep
        {
            get { return generateServiceForStep; }
            set
            {
                generateServiceForStep = value;
                OnPropertyChanged(nameof(GenerateServiceForStep));
            }
        }

        [PropertyClassification(61, "Service Name", "Inputs")]
        [BooleanPropertyHidden(nameof(GenerateServiceForStep), false)]
        public virtual string ServiceName
        {
            get { return serviceName; }
            set
            {
                serviceName = value;
                OnPropertyChanged(nameof(ServiceName));
            }
        }

        /// <summary>
        /// Whether the form's URL is an input of the step; a step that knows its URL fills it in
        /// itself.
        /// </summary>
        protected virtual bool IncludeUrlInInputs
        {
            get { return true; }
        }

        /// <summary>
        /// The assignment inputs, the handler URL (when it is an input) and the data definitions.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(base.InputData ?? new DataDescription[0]);
                if (IncludeUrlInInputs)
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), HANDLER_URL_NAME));
                }
                if (SetCustomCallbackParamName)
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), CALLBACK_PARAM_NAME_INPUT));
                }
                foreach (PlaceholderData definition in DataDefinitions)
                {
                    if (inputs.All(i => i.Name != definition.DataName))
                    {
                        inputs.Add(definition.ToDataDescription());
                    }
                }
                return inputs.ToArray();
            }
        }

        /// <summary>
        /// One outcome path per outcome of the step, with the outcome's parameters as its data.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return Outcomes
                    .Where(o => !string.IsNullOrEmpty(o.Name))
                    .Select(o => new OutcomeScenarioData(o.Name, (o.Parameters ?? new FlowInputDataDescription[0]).Select(p => p.ToDataDescription()).ToArray()))
                    .ToArray();
            }
        }

        public abstract CustomFormInstruction CreateInstruction(StepStartData data);

        protected override FlowExecutionStateInstruction CreateStepInstruction(StepStartData data)
        {
            return CreateInstruction(data);
        }

        /// <summary>
        /// The URL the form calls to complete this step; the form adds the outcome path.
        /// </summary>
        protected string GetCallbackUrl(StepStartData data)
        {
            string url = PortalHelper.GetBaseUrl().TrimEnd('/') + "/" + CALLBACK_HANDLER
                + "?flowTrackingId=" + Uri.EscapeDataString(data.FlowTrackingID ?? string.Empty)
                + "&stepTrackingId=" + Uri.EscapeDataString(data.StepTrackingID ?? string.Empty);
            return URLEncodeCallbackURL ? Uri.EscapeDataString(url) : url;
        }

        /// <summary>
        /// The instruction that opens the form at the handler URL from the step data, sending it
        /// the data definitions and the callback URL.
        /// </summary>
        protected CustomFormInstruction CreateDefaultCustomFormInstruction(StepStartData data)
        {
            List<DataPair> pairs = new List<DataPair>();
            foreach (PlaceholderData definition in DataDefinitions)
            {
                pairs.Add(new DataPair(definition.DataName, data[definition.DataName]));
            }
            return CreateDefaultCustomFormInstruction(data, pairs.ToArray());
        }

        protected CustomFormInstruction CreateDefaultCustomFormInstruction(StepStartData data, DataPair[] formData)
        {
            // The form gets the callback URL under "CallbackUrl" or the name the step's input gives,
            // both in the form data and in the handler URL's query (a redirect carries no data).
            string paramName = SetCustomCallbackParamName ? data[CALLBACK_PARAM_NAME_INPUT] as string : null;
            paramName = string.IsNullOrEmpty(paramName) ? "CallbackUrl" : paramName;
            string callbackUrl = GetCallbackUrl(data);
            List<DataPair> pairs = new List<DataPair>(formData ?? new DataPair[0]);
            pairs.Add(new DataPair(paramName, callbackUrl));

            string handlerUrl = data[HANDLER_URL_NAME] as string;
            if (!string.IsNullOrEmpty(handlerUrl))
            {
                handlerUrl += (handlerUrl.Contains("?") ? "&" : "?") + paramName + "=" + callbackUrl;
            }
            CustomFormInstruction instruction = new CustomFormInstruction(data.FlowTrackingID, data.StepTrackingID, handlerUrl, pairs.ToArray());
            instruction.OpenUrlInNewWindow = OpenInNewWindow;
            return instruction;
        }

        /// <summary>
        /// A custom form needs at least one outcome, and a generated service needs a name.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (Outcomes.Length == 0)
            {
                issues.Add(new ValidationIssue(this, "No outcomes defined.", "", BreakLevel.Warning, nameof(Outcomes)));
            }
            if (GenerateServiceForStep && string.IsNullOrEmpty(ServiceName))
            {
                issues.Add(new ValidationIssue(this, "No service name given.", "", BreakLevel.Fatal, nameof(ServiceName)));
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Adds what keeps a service from being generated for the step: the service name must be
        /// a valid class name and the step must sit in a flow.
        /// </summary>
        public static void DoServiceGenerationValidation(AbstractCustomFormStep step, List<ValidationIssue> issues)
        {
            if (string.IsNullOrEmpty(step.ServiceName) || StringUtils.IsInvalidFieldName(step.ServiceName))
            {
                issues.Add(new ValidationIssue(step, "'" + step.ServiceName + "' is not a valid service name.", "", BreakLevel.Fatal, nameof(ServiceName)));
            }
            if (step.FlowStep == null || step.FlowStep.Flow == null)
            {
                issues.Add(new ValidationIssue(step, "The step is in no flow.", "", BreakLevel.Fatal, nameof(FlowStep)));
            }
        }

        /// <summary>
        /// Compiles into the flow services' code bucket a service under the step's service name
        /// that serves this step's form: a CustomFormBaseService that knows its flow and step.
        /// </summary>
        public static void GenerateService(AbstractCustomFormStep step)
        {
            string flowId = step.FlowStep.Flow.Id;
            string stepId = step.FlowStep.Id;
            string code = "namespace " + CodeCompiler.BuildNamespaceForRegistrationId(stepId) + "\n{\n"
                + "\t[TorveNor.ServiceLayer.Utilities.AutoRegisterService(\"" + step.ServiceName + "\", typeof(TorveNor.Design.Flow.CoreSteps.ICustomFormBaseService))]\n"
                + "\tpublic class " + step.ServiceName + " : TorveNor.Design.Flow.CoreSteps.CustomFormBaseService, TorveNor.Design.Flow.CoreSteps.ICustomFormsService\n\t{\n"
                + "\t\tpublic string FlowId { get { return \"" + flowId + "\"; } }\n"
                + "\t\tpublic string StepId { get { return \"" + stepId + "\"; } }\n\t}\n}\n";

            // The step id is the file id, so a regenerated step replaces its own file.
            CodeBucketHelper.RemoveCodeBucketWithId(FlowServiceGenerator.CODE_BUCKET_NAME, stepId);
            CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), FlowServiceGenerator.CODE_BUCKET_NAME,
                new[] { new CodeFileData(stepId, Encoding.UTF8.GetBytes(code), typeof(ElementRegistration).FullName, stepId) },
                new AbstractAssemblyReference[] { new AssemblyNameReference("TorveNor.dll") });
            CodeBucketHelper.BuildAndCompileAllCodeBuckets();
        }

        /// <summary>
        /// The editors of the flow step that holds this step; none while it is in no flow.
        /// </summary>
        public EditorInformation[] GetEditors()
        {
            return FlowStep == null ? new EditorInformation[0] : FlowStep.GetEditors();
        }

        public virtual DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            if (data.Name == HANDLER_URL_NAME)
            {
                return new DataDescriptionInformation(new[] { "Form" }, 0);
            }
            return null;
        }
    }
}

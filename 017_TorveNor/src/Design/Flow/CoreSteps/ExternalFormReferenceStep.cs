/*
 * Fronts a stored external form reference as a custom-form flow step, persisting only the
 * reference's ID. The reference is loaded lazily on first use and then backs every overridden form
 * setting, so the step cannot be reconfigured on its own. The empty setters drop any assigned
 * value. CreateInstruction fills in the handler URL from the source the reference names, then
 * builds the default custom form instruction. Validation, step naming and export all go through
 * the same loaded reference.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.ExternalForm;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    public class ExternalFormReferenceStep : AbstractCustomFormStep
    {

        /// <summary>
        /// Only the ID is persisted. The reference object below is rebuilt from it after reading.
        /// </summary>
        [WritableValue]
        private String externalFormReferenceId;
        /// <summary>
        /// Caches the fetched reference for the life of this step instance, so the ORM lookup runs
        /// at most once per successful load.
        /// </summary>
        private ExternalFormReference externalFormReference;
        public ExternalFormReference ExternalFormReference
        {
            get
            {
                // A missing reference is not cached as null, so every later access repeats the
                // fetch and throws the same LoggedException.
                if (externalFormReference == null)
                {
                    externalFormReference = new ORM<ExternalFormReference>().Fetch(externalFormReferenceId, false, false);
                    if (externalFormReference == null)
                        throw new LoggedException("External Form Reference with ID " + externalFormReferenceId + " not found");
                }
                return externalFormReference;
            }
        }

        public ExternalFormReferenceStep()
        {

        }

        public ExternalFormReferenceStep(string externalFormReferenceId)
        {
            this.externalFormReferenceId = externalFormReferenceId;
        }

        [PropertyHidden]
        public string ExternalFormReferenceId
        {
            get { return externalFormReferenceId; }
        }

        /// <summary>
        /// Placeholders are converted from the reference's data definitions on every read, so each
        /// call returns a fresh array.
        /// </summary>
        [PropertyHidden]
        public override PlaceholderData[] DataDefinitions
        {
            get
            {
                return ExternalFormReference.Data.Select(p => p.ConvertToPlaceholderData()).ToArray();
            }
            set
            {
            }
        }

        [PropertyHidden]
        public override ReturnUrlType ReturnUrlType
        {
            get
            {
                return ExternalFormReference.ReturnUrlType;
            }
            set
            {
            }
        }

        [PropertyHidden]
        public override bool SetCustomCallbackParamName
        {
            get
            {
                return ExternalFormReference.SetCustomCallbackParamName;
            }
            set
            {
            }
        }

        [PropertyHidden]
        public override bool URLEncodeCallbackURL
        {
            get
            {
                return ExternalFormReference.URLEncodeCallbackURL;
            }
            set
            {
            }
        }


        [PropertyHidden]
        public override bool OpenInNewWindow
        {
            get
            {
                return ExternalFormReference.OpenInNewWindow;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always form based, whatever the reference holds.
        /// </summary>
        [PropertyHidden]
        public override bool FormBased
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// The base class adds the URL to the step inputs only when the reference says the flow
        /// supplies it.
        /// </summary>
        protected override bool IncludeUrlInInputs
        {
            get { return ExternalFormReference.UrlSource == UrlSource.FlowInput; }
        }

        [PropertyHidden]
        public override string ServiceName
        {
            get
            {
                return ExternalFormReference.ServiceName;
            }
            set
            {
            }
        }

        [PropertyHidden]
        public override DefaultCustomFormStepOutcome[] Outcomes
        {
            get
            {
                return ExternalFormReference.Outcomes.Select(o => o.ConvertToDefaultCustomFormStepOutcome()).ToArray();
            }
            set
            {
            }
        }

        /// <summary>
        /// No separate service is generated for this step.
        /// </summary>
        [PropertyHidden]
        public override bool GenerateServiceForStep
        {
            get { return false; }
        }

        /// <summary>
        /// The issues come only from the reference. Loading it can throw before any issue is
        /// collected.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            validationIssues.AddRange(ExternalFormReference.GetValidationIssues());
            return validationIssues.ToArray();
        }

        public override CustomFormInstruction CreateInstruction(StepStartData data)
        {
            // With FlowInput, HANDLER_URL_NAME is left as the flow supplied it. Specified and
            // FlowConstant overwrite it. Any other source leaves data untouched.
            if (ExternalFormReference.UrlSource != UrlSource.FlowInput)
            {
                if (ExternalFormReference.UrlSource == UrlSource.Specified)
                {
                    data.Data[HANDLER_URL_NAME] = ExternalFormReference.Url;
                }
                else if (ExternalFormReference.UrlSource == UrlSource.FlowConstant)
                {
                    // The constant name is the reference prefix followed by the entity name. For
                    // an entity named "Claims", this is the prefix with "Claims" appended. The
                    // lookup matches that name exactly against all flow constants.
                    String constantName = ExternalFormReference.EXTERNAL_FORM_REFERENCE_CONSTANT_PREFIX + ExternalFormReference.EntityName;
                    SystemConstants.FlowConstant constant = SystemConstants.FlowConstant.GetAllConstants().FirstOrDefault(fc => (fc.EntityName == constantName));
                    if (constant != null)
                        data.Data[HANDLER_URL_NAME] = constant.StringConstant;
                    else
                        throw new BusinessRuleException("Flow Constant " + constantName + " not found");
                }
            }
            // Runs after the URL has been placed in data, so the default instruction sees the
            // resolved handler URL.
            return CreateDefaultCustomFormInstruction(data);
        }

        public override void Read(ReadStream stream)
        {
           base.Read(stream);
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
        }

        public override void AddedToFlow()
        {
            // For a reference whose EntityName is "Claims", the step is named "Claims[External
            // Form Reference]".
            FlowStep.Name = ExternalFormReference.EntityName + "[External Form Reference]";
        }


        public override void RemovedFromFlow()
        {
            
        }

        public override IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Appends the reference to the base export set, so an export of this step also carries
            // the definition it points to.
            return new List<IORMEntity>(base.GetExportEntities(entities))
                {
                    ExternalFormReference
                }.ToArray();

        }
    }
}

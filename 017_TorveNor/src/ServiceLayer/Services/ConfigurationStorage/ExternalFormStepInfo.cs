/*
 * Adds custom-form settings to the base step details. When the step's configuration is an
 * AbstractCustomFormStep, it copies the return URL type, the service-generation flag and the
 * service name. It also records the configuration's full type name and whether it is a script form
 * step. Any other step keeps only the base details, and these extra properties stay at their
 * defaults.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Service;
using TorveNor.Design.ConfigurationStorage;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class ExternalFormStepInfo : StepInfo
    {
        public ExternalFormStepInfo(Design.Flow.FlowStep step) : base(step)
        {
            if (step.Step is AbstractCustomFormStep)
            {
                AbstractCustomFormStep customFormStepConfig = step.Step as AbstractCustomFormStep;
                this.ReturnUrlType = customFormStepConfig.ReturnUrlType;
                this.GenerateServiceForStep = customFormStepConfig.GenerateServiceForStep;
                this.ServiceName = customFormStepConfig.ServiceName;
                // Full type name including namespace, taken from the runtime type of the step
                // configuration rather than from the declared type.
                this.StepType = step.Step.GetType().FullName;
                // Among custom form steps, true only when the configuration is an
                // AbstractScriptFormStep.
                this.IsAbstractFormScriptStep = step.Step is AbstractScriptFormStep;
            }
        }

        [DataMember]
        public ReturnUrlType ReturnUrlType { get; set; }

        [DataMember]
        public bool GenerateServiceForStep { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public string StepType { get; set; }

        [DataMember]
        public bool IsAbstractFormScriptStep { get; set; }
    }

}

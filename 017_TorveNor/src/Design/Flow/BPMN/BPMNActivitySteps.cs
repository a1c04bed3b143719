/*
 * Declares a call-activity step, registered through AutoRegisterStep, that adds nothing to
 * BPMNStepWithImplementationFlow beyond the icon resource path it hands to the base constructor.
 */
using System.Security.Principal;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.BPMN
{
	public class BPMNActivitySteps
	{
        [AutoRegisterStep("Call Activity", "Data", "BPMN", "Activity")]
        public class BPMNCallActivity : BPMNStepWithImplementationFlow
        {
	        public BPMNCallActivity() :base("bpm-collection|call-activity.svg")
	        {
	        }
        }
    }
}

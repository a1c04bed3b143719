/*
 * Registers the collapsed Sub-Process step under BPMN/Process. From BPMNStepWithImplementationFlow
 * it inherits the implementation-flow link, the Run that starts that flow and the "done" outcome.
 */
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNProcessSteps
    {
        [AutoRegisterStep("Sub-Process", "Data", "BPMN", "Process")]
        public class BPMNSubProcess : BPMNStepWithImplementationFlow
        {
            public BPMNSubProcess() : base("bpm-collection|subprocess-collapsed.svg")
            {
            }
        }
    }
}

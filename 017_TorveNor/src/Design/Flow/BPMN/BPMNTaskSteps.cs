/*
 * Defines the BPMN task steps as nested classes registered under BPMN/Tasks. Every one derives
 * from BPMNStepWithImplementationFlow and passes only its image id. Each can therefore be linked
 * to an implementation flow that its Run starts synchronously, and each reports the single "done"
 * outcome. The task kinds, from business rule task to user task, differ only in registered name
 * and image.
 */
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNTaskSteps
    {
        /// <summary>
        /// Unlike the data steps, tasks keep the inherited "done" outcome rather than an empty
        /// list.
        /// </summary>
        [AutoRegisterStep("Business Rule Task", "Data", "BPMN", "Tasks")]
        public class BPMNBusinessRuleTask : BPMNStepWithImplementationFlow
        {
            public BPMNBusinessRuleTask() : base("bpm-collection|business-rule-task.svg")
            {
            }
        }

        [AutoRegisterStep("Manual Task", "Data", "BPMN", "Tasks")]
        public class BPMNManualTask : BPMNStepWithImplementationFlow
        {
            public BPMNManualTask() : base("bpm-collection|manual-task.svg")
            {
            }
        }

        [AutoRegisterStep("Receive Task", "Data", "BPMN", "Tasks")]
        public class BPMNReceiveTask : BPMNStepWithImplementationFlow
        {
            public BPMNReceiveTask() : base("bpm-collection|receive-task.svg")
            {
            }
        }

        [AutoRegisterStep("Script Task", "Data", "BPMN", "Tasks")]
        public class BPMNScriptTask : BPMNStepWithImplementationFlow
        {
            public BPMNScriptTask() : base("bpm-collection|script-task.svg")
            {
            }
        }

        [AutoRegisterStep("Send Task", "Data", "BPMN", "Tasks")]
        public class BPMNSendTask : BPMNStepWithImplementationFlow
        {
            public BPMNSendTask() : base("bpm-collection|send-task.svg")
            {
            }
        }

        [AutoRegisterStep("Service Task", "Data", "BPMN", "Tasks")]
        public class BPMNServiceTask : BPMNStepWithImplementationFlow
        {
            public BPMNServiceTask() : base("bpm-collection|service-task.svg")
            {
            }
        }

        /// <summary>
        /// The generic task behaves the same as the specialised kinds above, including the attempt
        /// to run the linked flow.
        /// </summary>
        [AutoRegisterStep("Task", "Data", "BPMN", "Tasks")]
        public class BPMNTask : BPMNStepWithImplementationFlow
        {
            public BPMNTask() : base("bpm-collection|task.svg")
            {
            }
        }

        /// <summary>
        /// The user task adds no user-interaction handling; at run time it only starts the linked
        /// flow.
        /// </summary>
        [AutoRegisterStep("User Task", "Data", "BPMN", "Tasks")]
        public class BPMNUserTask : BPMNStepWithImplementationFlow
        {
            public BPMNUserTask() : base("bpm-collection|user-task.svg")
            {
            }
        }
    }
}

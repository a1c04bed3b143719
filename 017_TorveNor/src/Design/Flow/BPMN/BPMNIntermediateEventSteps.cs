/*
 * Defines the BPMN intermediate-event steps as nested BPMNBaseStep subclasses registered under
 * BPMN/Events/Intermediate. None overrides anything: each only passes an image id to the base
 * constructor. All of them inherit the single "done" outcome, the Run that returns it, and the 75
 * by 75 image shape. Catch, throw and non-interrupting variants therefore differ only in the
 * registered name and the image drawn in the designer.
 */
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNIntermediateEventSteps
    {
        /// <summary>
        /// The generic intermediate event; like the rest, it holds no state of its own beyond the
        /// DetailedDescription inherited from BPMNBaseStep.
        /// </summary>
        [AutoRegisterStep("Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNIntermediateEvent : BPMNBaseStep
        {
            public BPMNIntermediateEvent() : base("bpm-collection|intermediate-event.svg")
            {
            }
        }

        /// <summary>
        /// The catch variants start here; as BPMNBaseStep subclasses, they wait for nothing at run
        /// time and pass straight on with "done".
        /// </summary>
        [AutoRegisterStep("Cancel Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNCancelCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNCancelCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-cancel.svg")
            {
            }
        }

        [AutoRegisterStep("Compensation Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNCompensationCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNCompensationCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-compensation.svg")
            {
            }
        }

        /// <summary>
        /// The conditional variant declares no condition property of its own.
        /// </summary>
        [AutoRegisterStep("Conditional Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNConditionalCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNConditionalCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-condition.svg")
            {
            }
        }

        /// <summary>
        /// The error catch variant raises nothing and inspects no error; it is distinguished only
        /// by its image.
        /// </summary>
        [AutoRegisterStep("Error Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNErrorCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNErrorCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-error.svg")
            {
            }
        }

        [AutoRegisterStep("Escalation Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNEscalationCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNEscalationCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-escalation.svg")
            {
            }
        }

        [AutoRegisterStep("Link Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNLinkCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNLinkCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-link.svg")
            {
            }
        }

        /// <summary>
        /// The message catch variant carries no message data: Run ignores its StepStartData and
        /// returns "done".
        /// </summary>
        [AutoRegisterStep("Message Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNMessageCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNMessageCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-message.svg")
            {
            }
        }

        /// <summary>
        /// Image ids are passed as literal strings and are not checked here; an empty one would
        /// make the base fall back to its default process image.
        /// </summary>
        [AutoRegisterStep("Parallel Catch Multiple Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNParallelMultipleCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNParallelMultipleCatchIntermediateEvent() : base("bpm-collection|intermediate-event-catch-parallel-multiple.svg")
            {
            }
        }

        [AutoRegisterStep("Signal Catch Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNSignalCatchIntermediateEvent : BPMNBaseStep
        {
            public BPMNSignalCatchIntermediateEvent() : base("bpm-collection|Intermediate-event-catch-signal.svg")
            {
            }
        }

        [AutoRegisterStep("Non Interrupting Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNNonInterruptingIntermediateEvent : BPMNBaseStep
        {
            public BPMNNonInterruptingIntermediateEvent() : base("bpm-collection|Intermediate-event-catch-signal.svg")
            {
            }
        }

        /// <summary>
        /// Registered as the None intermediate event, it again differs from the others only by its
        /// image.
        /// </summary>
        [AutoRegisterStep("None Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNNoneIntermediateEvent : BPMNBaseStep
        {
            public BPMNNoneIntermediateEvent() : base("bpm-collection|Intermediate-event-none.svg")
            {
            }
        }

        /// <summary>
        /// The one throw variant in this group behaves the same as the catch variants, because none
        /// of them overrides Run.
        /// </summary>
        [AutoRegisterStep("Escalation Throw Intermediate Event", "Data", "BPMN", "Events", "Intermediate")]
        public class BPMNEscalationThrowIntermediateEvent : BPMNBaseStep
        {
            public BPMNEscalationThrowIntermediateEvent() : base("bpm-collection|Intermediate-event-throw-escalation.svg")
            {
            }
        }
    }
}

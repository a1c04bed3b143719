/*
 * Defines the BPMN gateway steps as nested BPMNBaseStep subclasses registered under BPMN/Gateways.
 * Each passes its own image id and replaces the base's single "done" outcome with two outcomes,
 * "path 1" and "path 2". Run, DefaultShapeSettings and the shape defaults come unchanged from
 * BPMNBaseStep. The six classes differ only in name and image.
 */
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNGatewaySteps
    {
        [AutoRegisterStep("Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNGateway : BPMNBaseStep
        {
            public BPMNGateway() : base("bpm-collection|gateway.svg")
            {
            }
            /// <summary>
            /// A new array on each read; the two names are fixed, so a gateway always declares
            /// exactly two outcomes whatever its kind.
            /// </summary>
            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }

        /// <summary>
        /// Same two-path outcome list as BPMNGateway; only the registered name and the image
        /// differ.
        /// </summary>
        [AutoRegisterStep("Complex Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNComplexGateway : BPMNBaseStep
        {
            public BPMNComplexGateway() : base("bpm-collection|gateway-complex.svg")
            {
            }

            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }

        /// <summary>
        /// The event-based variant adds no event handling of its own beyond its image.
        /// </summary>
        [AutoRegisterStep("Event Based Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNEventBasedGateway : BPMNBaseStep
        {
            public BPMNEventBasedGateway() : base("bpm-collection|gateway-eventbased.svg")
            {
            }
            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }

        [AutoRegisterStep("Inclusive Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNInclusiveGateway : BPMNBaseStep
        {
            public BPMNInclusiveGateway() : base("bpm-collection|gateway-or.svg")
            {
            }
            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }

        /// <summary>
        /// The parallel, inclusive and exclusive variants share the same two outcomes, and none of
        /// them has code that chooses between the paths.
        /// </summary>
        [AutoRegisterStep("Parallel Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNParallelGateway : BPMNBaseStep
        {
            public BPMNParallelGateway() : base("bpm-collection|gateway-parallel.svg")
            {
            }
            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }

        /// <summary>
        /// Registered as Exclusive Gateway with the xor image; its outcomes and Run are the same as
        /// for every other gateway here.
        /// </summary>
        [AutoRegisterStep("Exclusive Gateway", "Data", "BPMN", "Gateways")]
        public class BPMNExclusiveGateway : BPMNBaseStep
        {
            public BPMNExclusiveGateway() : base("bpm-collection|gateway-xor.svg")
            {
            }
            public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
            {
            new OutcomeScenarioData("path 1"),
            new OutcomeScenarioData("path 2")
            };
        }
    }
}

/*
 * Groups the BPMN data element steps as nested classes, each registered under BPMN/Data by
 * AutoRegisterStep. Each passes its own stored image to BPMNStepWithImplementationFlow. It
 * therefore inherits the optional implementation-flow link, the image shape and the Run that
 * reports "done". Unlike the base, every one overrides OutcomeScenarios with an empty array and
 * declares no outcome at all.
 */
using System;
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNDataSteps
    {
        /// <summary>
        /// The strings after the name include "BPMN", which BPMNFlowBehavior.ToolboxFilterOut looks
        /// for in a step's category.
        /// </summary>
        [AutoRegisterStep("Data", "Data", "BPMN", "Data")]
        public class BPMNData : BPMNStepWithImplementationFlow
        {
            public BPMNData() : base("bpm-collection|data.svg")
            {
            }

            /// <summary>
            /// An empty array, not null: callers get zero outcomes rather than the base's single
            /// "done".
            /// </summary>
            public override OutcomeScenarioData[] OutcomeScenarios =>
                new OutcomeScenarioData[0];
        }

        [AutoRegisterStep("Data Input", "Data", "BPMN", "Data")]
        public class BPMNDataInput : BPMNStepWithImplementationFlow
        {
            public BPMNDataInput() : base("bpm-collection|data-input.svg")
            {
            }

            public override OutcomeScenarioData[] OutcomeScenarios =>
                new OutcomeScenarioData[0];
        }

        [AutoRegisterStep("Data Object", "Data", "BPMN", "Data")]
        public class BPMNDataObject : BPMNStepWithImplementationFlow
        {
            public BPMNDataObject() : base("bpm-collection|data-object.svg")
            {
            }

            public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[0];
        }

        [AutoRegisterStep("Data Output", "Data", "BPMN", "Data")]
        public class BPMNDataOutput : BPMNStepWithImplementationFlow
        {
            public BPMNDataOutput() : base("bpm-collection|data-output.svg")
            {
            }

            public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[0];
        }

        /// <summary>
        /// Same pattern as the other data steps; only the registered name and the image id differ.
        /// </summary>
        [AutoRegisterStep("Data Store", "Data", "BPMN", "Data")]
        public class BPMNDataStore : BPMNStepWithImplementationFlow
        {
            public BPMNDataStore() : base("bpm-collection|data-store.svg")
            {
            }

            public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[0];
        }
    }
}

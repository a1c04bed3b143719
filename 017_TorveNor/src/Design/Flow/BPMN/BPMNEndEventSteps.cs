/*
 * Defines the BPMN end-event steps as nested classes registered under BPMN/Events/End. The plain
 * End Event derives from the core EndStep instead of BPMNBaseStep, so it carries its own copy of
 * the image-shape defaults. All other end events derive from BPMNBaseStep and differ only in the
 * image id they pass. They inherit its "done" outcome, its Run and its shape setup.
 */
using System;
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNEndEventSteps
    {
        [AutoRegisterStep("End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNEndEvent : EndStep, IStepWithDefaultShapeSettings
        {
            /// <summary>
            /// Built anew on each read, so a caller may change the returned settings without
            /// affecting later reads.
            /// </summary>
            public FlowStepShapeSettings DefaultShapeSettings
            {
                get
                {
                    FlowStepShapeSettings settings = new FlowStepShapeSettings();
                    this.SetupEndStepShape(settings);
                    return settings;
                }
            }
            /// <summary>
            /// Mirrors BPMNBaseStep.SetupRuleDefaults with a fixed end-event image: a 60 by 60
            /// image inside a 75 by 75 shape, a solid white background and a transparent border. A
            /// change to the shared look has to be made here, in BPMNStartEvent and in
            /// BPMNBaseStep.
            /// </summary>
            private void SetupEndStepShape(FlowStepShapeSettings settings)
            {
                settings.ShapeType = FlowStepShapeType.Image;

                settings.HasImage = true;
                settings.ImageWidth = 60;
                settings.ImageHeight = 60;
                settings.ImageOpacity = 60;
                // Written with full namespaces because this file does not import the image, theme
                // or UI utility namespaces.
                settings.Image = new TorveNor.ServiceLayer.Services.Image.ImageInfo
                {
                    ImageId = "bpm-collection|end-event.svg",
                    ImageType = TorveNor.ServiceLayer.Services.Image.ImageInfoType.StoredImage
                };
                settings.ShapeSettings = new FlowStepCustomShapeSettings
                {
                    BorderColor = NorbeTix.UI.Utilities.DesignerColor.Transparent,
                    BackgroundColor = new NorbeTix.UI.Utilities.DesignerColor
                    {
                        Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                        ColorName = "white"
                    }
                };
                settings.Width = 75;
                settings.Height = 75;
            }
        }

        /// <summary>
        /// From here on each end event is a BPMNBaseStep, so unlike BPMNEndEvent it declares a
        /// "done" outcome.
        /// </summary>
        [AutoRegisterStep("Cancel End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNCancelEndEvent : BPMNBaseStep
        {
            public BPMNCancelEndEvent() : base("bpm-collection|end-event-cancel.svg")
            {
            }
        }

        [AutoRegisterStep("Compensation End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNCompensationEndEvent : BPMNBaseStep
        {
            public BPMNCompensationEndEvent() : base("bpm-collection|end-event-compensation.svg")
            {
            }
        }

        /// <summary>
        /// Error, escalation and the other variants below use the inherited Run, which raises
        /// nothing and returns "done".
        /// </summary>
        [AutoRegisterStep("Error End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNErrorEndEvent : BPMNBaseStep
        {
            public BPMNErrorEndEvent() : base("bpm-collection|end-event-error.svg")
            {
            }
        }

        [AutoRegisterStep("Escalation End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNEscalationEndEvent : BPMNBaseStep
        {
            public BPMNEscalationEndEvent() : base("bpm-collection|end-event-escalation.svg")
            {
            }
        }

        [AutoRegisterStep("Link End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNLinkEndEvent : BPMNBaseStep
        {
            public BPMNLinkEndEvent() : base("bpm-collection|end-event-link.svg")
            {
            }
        }

        [AutoRegisterStep("Message End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNMessageEndEvent : BPMNBaseStep
        {
            public BPMNMessageEndEvent() : base("bpm-collection|end-event-message.svg")
            {
            }
        }

        [AutoRegisterStep("Multiple End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNMultipleEndEvent : BPMNBaseStep
        {
            public BPMNMultipleEndEvent() : base("bpm-collection|end-event-multiple.svg")
            {
            }
        }

        [AutoRegisterStep("Signal End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNSignalEndEvent : BPMNBaseStep
        {
            public BPMNSignalEndEvent() : base("bpm-collection|end-event-signal.svg")
            {
            }
        }

        /// <summary>
        /// Like the rest, the terminate variant only supplies an image; nothing in its own code
        /// stops the flow.
        /// </summary>
        [AutoRegisterStep("Terminate End Event", "Data", "BPMN", "Events", "End")]
        public class BPMNTerminateEndEvent : BPMNBaseStep
        {
            public BPMNTerminateEndEvent() : base("bpm-collection|end-event-terminate.svg")
            {
            }
        }
    }
}

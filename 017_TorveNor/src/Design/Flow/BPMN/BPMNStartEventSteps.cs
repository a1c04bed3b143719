/*
 * Defines the BPMN start-event steps as nested classes registered under BPMN/Events/Start. The
 * plain Start Event derives from the core StartStep and sets up its own image shape. The
 * conditional, escalation, message and parallel-multiple variants derive from BPMNBaseStep, pass
 * only an image id, and inherit its "done" outcome and Run. BPMNFlowBehavior.OnBehaviorAssigned
 * checks a flow for a step whose FlowStepType is "BPMNStartEvent", which matches the plain start
 * event's class name.
 */
using System;
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNStartEventSteps
    {
        [AutoRegisterStep("Start Event", "Data", "BPMN", "Events", "Start")]
        public class BPMNStartEvent : StartStep, IStepWithDefaultShapeSettings
        {
            /// <summary>
            /// A fresh object on each read, so a caller's edits never carry over into the next
            /// default.
            /// </summary>
            public FlowStepShapeSettings DefaultShapeSettings
            {
                get
                {
                    FlowStepShapeSettings settings = new FlowStepShapeSettings();
                    this.SetupStartStepShape(settings);
                    return settings;
                }
            }
            /// <summary>
            /// Same values as BPMNBaseStep.SetupRuleDefaults except the fixed start-event image: a
            /// 60 by 60 image in a 75 by 75 shape, a solid white background and a transparent
            /// border. Keep the three copies in step when changing the look.
            /// </summary>
            private void SetupStartStepShape(FlowStepShapeSettings settings)
            {
                settings.ShapeType = FlowStepShapeType.Image;

                settings.HasImage = true;
                settings.ImageWidth = 60;
                settings.ImageHeight = 60;
                settings.ImageOpacity = 60;
                settings.Image = new TorveNor.ServiceLayer.Services.Image.ImageInfo
                {
                    ImageId = "bpm-collection|start-event.svg",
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
        /// From here on the start events are BPMNBaseStep subclasses, so they are not StartStep and
        /// they declare a "done" outcome.
        /// </summary>
        [AutoRegisterStep("Conditional Start Event", "Data", "BPMN", "Events", "Start")]
        public class BPMNConditionalStartEvent : BPMNBaseStep
        {
            public BPMNConditionalStartEvent() : base("bpm-collection|start-event-condition.svg")
            {
            }
        }

        [AutoRegisterStep("Escalation Start Event", "Data", "BPMN", "Events", "Start")]
        public class BPMNEscalationStartEvent : BPMNBaseStep
        {
            public BPMNEscalationStartEvent() : base("bpm-collection|start-event-escalation.svg")
            {
            }
        }

        [AutoRegisterStep("Message Start Event", "Data", "BPMN", "Events", "Start")]
        public class BPMNMessageStartEvent : BPMNBaseStep
        {
            public BPMNMessageStartEvent() : base("bpm-collection|start-event-message.svg")
            {
            }
        }

        [AutoRegisterStep("Parallel Multiple Start Event", "Data", "BPMN", "Events", "Start")]
        public class BPMNParallelMultipleStartEvent : BPMNBaseStep
        {
            public BPMNParallelMultipleStartEvent() : base("bpm-collection|start-event-parallel-multiple.svg")
            {
            }
        }
    }
}

/*
 * Builds the serializable display settings the flow designer receives for one flow. It copies
 * link, label, font, size and swimlane settings from a Flow, and asks the flow's behavior for
 * design style, custom CSS and step catalog text. The Flow constructor does all the work in one
 * pass, while the parameterless one leaves every member at its default. Swimlanes with no
 * background color get one from a fixed palette during construction, and validation issues are
 * gathered and filtered at that moment.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using System;
using System.Linq;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class FlowDisplayData
    {
        public FlowDisplayData()
        {
            
        }

        #region Constructors
        /// <summary>
        /// Dereferences flow at once, so it must not be null. Missing link or label settings turn
        /// the color members into null and the fonts into the 13px sans-serif default.
        /// </summary>
        public FlowDisplayData(Flow flow)
        {
            this.LinksLineType = flow.FlowLinkLineType;
            this.LinksJumpLines = flow.FlowLinkJumpLines;
            this.LinksAvoidNodes = flow.FlowLinkAvoidNodes;
            this.LinksColor = flow.FlowLinkColor?.ColorName;
            this.FlowDesignerBackground = flow.FlowDesignerBackground;
            this.FlowDesignerNodeTextColor = flow.FlowDesignerNodeLabels?.LabelColor?.ColorName;
            this.FlowDesignerLinkTextColor = flow.FlowDesignerLinkLabels?.LabelColor?.ColorName;
            this.FlowDesignerNodeFont = flow.FlowDesignerNodeLabels?.ToString() ?? "13px sans-serif";
            this.FlowDesignerLinkFont = flow.FlowDesignerLinkLabels?.ToString() ?? "13px sans-serif";
            if (flow.HasSwimlanes)
            {
                Swimlanes = flow.Swimlanes;
                SwimlanesType = flow.SwimlanesType;
                if (Swimlanes != null && Swimlanes.Length > 0)
                {
                    for (int i = 0; i < Swimlanes.Length; i++)
                    {
                        FlowSwimlaneInfo lane = Swimlanes[i];
                        if (String.IsNullOrWhiteSpace(lane.BackgroundColor))
                        {
                            int temp = 0;
                            // Starting at palette slot i, this steps forward, wrapping with
                            // modulo, until it finds a palette color no lane uses yet; colors
                            // given to earlier lanes in this loop count as used. If all sixteen
                            // are taken, temp ends at 16 and the lane falls back to slot i.
                            // Example: lane 0 blank, lane 1 already holding palette[0], lane 2
                            // blank; lane 0 skips slot 0 and gets palette[1], and lane 2 gets
                            // palette[2].
                            while (temp < DefaultLaneColors.Length)
                            {
                                if (Swimlanes.All(s => s.BackgroundColor != DefaultLaneColors[(i + temp) % DefaultLaneColors.Length]))
                                    break;
                                temp++;
                            }
                            lane.BackgroundColor = DefaultLaneColors[(i + temp) % DefaultLaneColors.Length];
                        }
                    }
                }
            }
            else
            {
                // Without swimlanes the type is forced to None, whatever value the flow stores.
                Swimlanes = null;
                SwimlanesType = FlowSwimlanesType.None;
            }
            // A missing behavior yields null, which is not Constrained, so the designer falls back
            // to Default.
            DesignerType = flow.GetFlowBehavior()?.GetFlowDesignStyle(flow) == FlowDesignStyle.Constrained ? FlowDesignerType.ConstrainedBinaryTree : FlowDesignerType.Default;
            this.DesiredWidth = flow.DesiredWidth;
            this.DesiredHeight = flow.DesiredHeight;
            this.CustomCss = flow.GetFlowBehavior()?.FlowDesignerCustomCss;
            this.StepCatalogTitle = flow.GetFlowBehavior()?.GetStepCatalogTitle(flow);
            this.StepCatalogSearchWatermark = flow.GetFlowBehavior()?.GetStepCatalogSearchWatermark(flow);
            this.PromptDisplayData=new DesignerPromptDisplayData(flow);
            // Issues are fetched with true and then passed through
            // IgnorableValidationSourceExtender before they are stored.
            this.ValidationIssues = IgnorableValidationSourceExtender.ProcessValidationIssues(flow, flow.GetValidationIssues(true));
        }
        #endregion

        [DataMember]
        public FlowLinkLineType LinksLineType { get; set; }

        [DataMember]
        public FlowBooleanSetting LinksJumpLines { get; set; }

        [DataMember]
        public FlowBooleanSetting LinksAvoidNodes { get; set; }

        [DataMember]
        public string LinksColor { get; set; }
        
        /// <summary>
        /// Sixteen fallback lane colors, indexed by lane position modulo sixteen.
        /// </summary>
        private static readonly string[] DefaultLaneColors = new[]
           { "#F5E400", "#00B800", "#1A7DFF", "#C79800", "#5EEB00", "#00BBFF", "#FFAE52", "#999999", "#0022FF", "#FF00FF", "#00EBCB", "#FF928A", "#141414", "#E61717", "#AA00FF", "#F58300" };

        [DataMember]
        public DesignerColor FlowDesignerBackground { get; set; }

        [DataMember]
        public string FlowDesignerLinkTextColor { get; set; }

        [DataMember]
        public string FlowDesignerNodeTextColor { get; set; }

        [DataMember]
        public string FlowDesignerNodeFont { get; set; }

        [DataMember]
        public string FlowDesignerLinkFont { get; set; }

        [DataMember]
        public FlowSwimlaneInfo[] Swimlanes { get; set; }

        [DataMember]
        public FlowSwimlanesType SwimlanesType { get; set; }

        [DataMember]
        public FlowDesignerType DesignerType { get; set; }

        [DataMember]
        public int DesiredWidth { get; set; }

        [DataMember]
        public int DesiredHeight { get; set; }

        [DataMember]
        public string CustomCss { get; set; }

        [DataMember]
        public string StepCatalogTitle { get; set; }

        [DataMember]
        public string StepCatalogSearchWatermark { get; set; }

        [DataMember]
        public DesignerPromptDisplayData PromptDisplayData { get; set; }

        [DataMember]
        public ValidationIssue[] ValidationIssues { get; set; }
    }
}

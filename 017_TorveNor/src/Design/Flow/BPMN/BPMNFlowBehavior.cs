/*
 * Configures the designer for BPMN diagram flows. It names the behavior, reports itself as
 * user-settable, hides flow inputs, constrains outputs and lists the designer features to show. It
 * also limits the toolbox to BPMN and annotation entries. When the behavior is assigned to a flow
 * that has no BPMNStartEvent step, the generic start and end steps are removed before the base
 * handling runs.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Behaviors;
using TorveNor.Design.Properties;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using TorveNor.Design.Flow.BPMN;
using TorveNor.Design.Flow.CoreSteps;
using System.Linq;
using Image = System.Drawing.Image;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.BPMN
{
    public class BPMNFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Category names that ToolboxFilterOut keeps when the entry itself is a category.
        /// </summary>
        private static readonly string[] ALLOWED_CATS = new string[] { "BPMN", "Annotation" };

        public override string Category
        {
            get
            {
                return "BPMN";
            }
        }


        public override string Name => "BPMN Diagram";

        public override bool IsUserSettable => true;

        public override bool ShowFlowInputs => false;

        public override bool ConstrainFlowOutputs => true;

        /// <summary>
        /// Ignores the flow and returns a new array on each call, so callers may modify it.
        /// </summary>
        public override FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f)
        {
            return new FlowDesignerFeature[]
            {
                FlowDesignerFeature.DataPanel,
                FlowDesignerFeature.Integration,
                FlowDesignerFeature.ClipboardButtons,
                FlowDesignerFeature.ZoomBar,
                FlowDesignerFeature.HideZoomButtons,
                FlowDesignerFeature.FlowActions,
                FlowDesignerFeature.ViewSelector,
                FlowDesignerFeature.UndoRedoButtons,
                FlowDesignerFeature.CreateCheckpoints,
                FlowDesignerFeature.InfoPanel,
                FlowDesignerFeature.SamplePanel,
                FlowDesignerFeature.StepsPanel,
                FlowDesignerFeature.StepsByTypePanel,
                FlowDesignerFeature.StepsToolbox,
                FlowDesignerFeature.StepEditMenu,
                FlowDesignerFeature.StepPropertiesPanel,
                FlowDesignerFeature.StepReplacementOnDrop,
                FlowDesignerFeature.StepTemplates,
                FlowDesignerFeature.StepGrouping,
                FlowDesignerFeature.RotateOffByDefault,
                FlowDesignerFeature.ShowRotateAction,
                FlowDesignerFeature.ShowGridAction,
                FlowDesignerFeature.DiagramInStepSelection,
                FlowDesignerFeature.FlowName,
                FlowDesignerFeature.CloseCrossSign,
                FlowDesignerFeature.CanMoveSteps,
                FlowDesignerFeature.CanRePortLinks,
                FlowDesignerFeature.CanReLinkLinks,
                FlowDesignerFeature.CanReshapeLinks,
                FlowDesignerFeature.CanRemoveLinks,
                FlowDesignerFeature.CanAddLinks,
                FlowDesignerFeature.CanEditLinks,
                FlowDesignerFeature.ProtoPropertyGrid,
                FlowDesignerFeature.Debug
            };
        }

        /// <summary>
        /// Returns true to hide an entry. Because &amp;&amp; binds tighter than ||, the test keeps
        /// a category node named "Data", "BPMN" or "Annotation". It also keeps any entry whose
        /// category path contains "BPMN" or "Annotation". Example: a step with path
        /// ["Data","BPMN","Tasks"] is kept, while a category node named "Math" whose path lacks
        /// both is hidden. category must be non-null unless one of the category-name tests has
        /// already returned.
        /// </summary>
        public override bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory)
        {
            if (isCategory && name == "Data")
            {
                return false;
            }
            if (isCategory && ALLOWED_CATS.Contains(name) || (category.Contains("BPMN") || category.Contains("Annotation")))
            {
                return false;
            }
            return true;
        }

        public override string GetUserMessage(Flow f)
        {
            return "BPMN Diagrams are mostly informative. 'Task' events added to this flow can be configured as standard Decisions flows.";
        }

        public override void OnBehaviorAssigned(Flow f)
        {
            // Only a flow without a BPMN start event loses its generic StartStep and EndStep
            // steps; a flow that already has one keeps them.
            if (f.Steps.FirstOrDefault(x => x.FlowStepType == "BPMNStartEvent") == null)
            {
                foreach (var step in f.Steps.Where(x => x.FlowStepType == "StartStep" || x.FlowStepType == "EndStep"))
                {
                    f.RemoveStep(step);
                }
            }
            base.OnBehaviorAssigned(f);
        }
    }
}

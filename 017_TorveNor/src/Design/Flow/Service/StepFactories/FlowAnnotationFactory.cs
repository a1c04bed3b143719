/*
 * Offers a fixed set of eight annotation items under a single "Annotations" root category with no
 * sub-categories: rectangle, simple text, rich text, arrow, image and three label sizes.
 * GetStepsInformation and CreateStep share the same string ids, so each listed entry maps to
 * exactly one annotation type. Both accept only the one-element path ["Annotations"], and search
 * and favorites always return empty arrays. The class is marked Obsolete, so the compiler warns
 * wherever it is referenced.
 */
using System;
using System.Drawing;
using TorveNor.Design.Flow.Annotations;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    [Obsolete]
    public sealed class FlowAnnotationFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// Serves as both the only root category and the only node path under which anything is
        /// listed or created.
        /// </summary>
        private const string FOLDER_NAME = "Annotations";

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new [] { FOLDER_NAME };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // Annotations have no nesting, so every path yields an empty sub-category list.
            return new string[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {

            // Requires an exact match. ["Annotations"] passes, while null, ["Annotations","X"] or
            // any other name returns an empty array.
            if(nodes == null
                || nodes.Length != 1
                || nodes[0] != FOLDER_NAME)
            {
                return new FlowStepToolboxInformation[0];
            }

            // Each id listed here must have a matching branch in CreateStep. An id without one
            // would be listed but create nothing.
            return new FlowStepToolboxInformation[]
            {
                new FlowStepToolboxInformation(
                    "Rectangle",
                    nodes,
                    "annotation:rectangle"),
                new FlowStepToolboxInformation(
                    "Simple Text",
                    nodes,
                    "annotation:text"),
                new FlowStepToolboxInformation(
                    "Rich Text",
                    nodes,
                    "annotation:rich"),
                new FlowStepToolboxInformation(
                    "Arrow",
                    nodes,
                    "annotation:arrow"
                ),
                new FlowStepToolboxInformation(
                    "Image",
                    nodes,
                    "annotation:image"),
                new FlowStepToolboxInformation(
                    "Label - Small",
                    nodes,
                    "annotation:label-s"),
                new FlowStepToolboxInformation(
                    "Label - Medium",
                    nodes,
                    "annotation:label-m"),
                new FlowStepToolboxInformation(
                    "Label - Large",
                    nodes,
                    "annotation:label-l")
            };
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // Uses the same path check as GetStepsInformation, so a known id under any other path
            // still returns null.
            if(nodes == null
                || nodes.Length != 1
                || nodes[0] != FOLDER_NAME)
            {
                return null;
            }

            if(stepId == "annotation:rectangle")
            {
                return new RectangleAnnotation();
            }
            if(stepId == "annotation:text")
            {
                return new SimpleAnnotation();
            }
            if(stepId == "annotation:rich")
            {
                return new RichTextAnnotation();
            }
            if (stepId == "annotation:arrow")
            {
                return new ArrowAnnotation();
            }
            if(stepId == "annotation:image")
            {
                return new ImageAnnotation();
            }
            // The three label entries all create a LabelAnnotation and differ only in font: 18
            // plain, 24 bold and 48 bold.
            if(stepId == "annotation:label-s")
            {
                return new LabelAnnotation() 
                { 
                    TextAttributes = new FlowLabelAttributes() { FontSize = 18 }
                };
            }
            if(stepId == "annotation:label-m")
            {
                return new LabelAnnotation()
                {
                    TextAttributes = new FlowLabelAttributes() { FontSize = 24, IsBold = true }
                };
            }
            if(stepId == "annotation:label-l")
            {
                return new LabelAnnotation()
                {
                    TextAttributes = new FlowLabelAttributes() { FontSize = 48, IsBold = true }
                };
            }
            // An unknown id returns null, leaving it for other factories.
            return null;
        }
        /// <summary>
        /// Annotations are never found by search, whatever the search string or limit.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, String searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <inheritdoc />
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
    }
}

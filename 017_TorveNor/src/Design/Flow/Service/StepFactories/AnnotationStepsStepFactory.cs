/*
 * Supplies built-in annotation, chart and shape steps to the toolbox from fixed lists, with no
 * storage behind them. The forTiles flag picks the category tree: tiles get three flat roots,
 * Annotation, Charts and Shapes, while otherwise Annotation is the only root, with Shapes beneath
 * it. GetStepsInformation maps a node path to hard-coded entries. Their ids carry the "a-s:"
 * prefix, or for shapes "ds-s:" plus a FlowStepShapeType name, and CreateStep turns those ids back
 * into step objects. Search reuses the Annotation and Shapes lists; the data-description, anchor
 * and favorite queries return empty arrays.
 */
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class AnnotationStepsStepFactory : IFlowEntityFactory
    {
        /// <summary>
        /// Set at construction; it decides the root categories, whether Shapes sits under
        /// Annotation and whether Charts entries are offered.
        /// </summary>
        private readonly bool _forTiles;
        /// <summary>
        /// Kept as a constant because both the Charts list and CreateStep use this id.
        /// </summary>
        private const string GANTT_STEP_ID = "a-s:gantt";

        public AnnotationStepsStepFactory(bool forTiles)
        {
            this._forTiles = forTiles;
        }
        public string[] GetRootCategories(string flowId, string folderId)
        {
            if (this._forTiles)
            {
                return new string[] { "Annotation", "Charts", "Shapes" };
            }
            return new string[] { "Annotation" };
        }

        /// <summary>
        /// Only the non-tile tree has a second level, with {"Annotation"} giving {"Shapes"}; for
        /// tiles every call returns an empty array.
        /// </summary>
        public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (!this._forTiles)
            {
                if (nodes?.FirstOrDefault() == "Annotation" && nodes.Length == 1)
                {
                    return new string[] { "Shapes" };
                }
            }
            return new string[0];
        }
        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // The path {"Annotation"} gives the seven annotation entries for both tiles and
            // non-tiles.
            if (nodes?.FirstOrDefault() == "Annotation" && nodes.Length == 1)
            {
                return new FlowStepToolboxInformation[]{ 
                    new FlowStepToolboxInformation("Label - Large", new string[] {"Annotation"}, "a-s:label-large"),
                    new FlowStepToolboxInformation("Label - Medium", new string[] {"Annotation"}, "a-s:label-medium"),
                    new FlowStepToolboxInformation("Label - Small", new string[] {"Annotation"}, "a-s:label-small"),
                    new FlowStepToolboxInformation("Rich Text Label", new string[] {"Annotation"}, "a-s:rich_label"),
                    new FlowStepToolboxInformation("Arrow", new string[] {"Annotation"}, "a-s:arrow"),
                    new FlowStepToolboxInformation("Line", new string[] {"Annotation"}, "a-s:line"),
                    new FlowStepToolboxInformation("Image", new string[] {"Annotation"}, "a-s:image"),
                };
            }
            else
            {
                if (nodes.LastOrDefault() == "Shapes")
                {
                    // Shapes is reached as {"Shapes"} from the tile root or as
                    // {"Annotation","Shapes"} in the non-tile tree, so paths of length 1 or 2
                    // ending in "Shapes" are accepted.
                    if (nodes.Length == 1 || nodes.Length == 2)
                    {
                        List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();
                        foreach (var val in Enum.GetValues(typeof(FlowStepShapeType)))
                        {
                            // Each label comes from the DescriptionAttribute on the enum member,
                            // or from the value's name when there is none; the id is "ds-s:" plus
                            // the name.
                            var fi = typeof(FlowStepShapeType).GetMember(val.ToString()).FirstOrDefault();
                            var attribute = fi?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
                            string stepName = (attribute as DescriptionAttribute)?.Description ?? val.ToString();

                            result.Add(new FlowStepToolboxInformation(stepName, new string[] { "Annotation Shapes" }, "ds-s:" + val.ToString()));
                        }
                        return result.ToArray();
                    }
                }
                else if (this._forTiles && nodes.FirstOrDefault() == "Charts" && nodes.Length == 1)
                {
                    return new FlowStepToolboxInformation[]{ 
                        new FlowStepToolboxInformation("Bar - Vertical", new string[] {"Annotation"}, "a-s:vbar"),
                        new FlowStepToolboxInformation("Bar - Horizontal", new string[] {"Annotation"}, "a-s:hbar"),
                        new FlowStepToolboxInformation("Semi Circle", new string[] {"Annotation"}, "a-s:semicircle"),
                        new FlowStepToolboxInformation("Pie", new string[] {"Annotation"}, "a-s:pie"),
                        new FlowStepToolboxInformation("Ring", new string[] {"Annotation"}, "a-s:ring"),
                        new FlowStepToolboxInformation("Column", new string[] {"Annotation"}, "a-s:column"),
                        new FlowStepToolboxInformation("Lines", new string[] {"Annotation"}, "a-s:lineschart"),
                        new FlowStepToolboxInformation("Bars", new string[] {"Annotation"}, "a-s:barschart"),
                        new FlowStepToolboxInformation("Legend", new string[] {"Annotation"}, "a-s:legend"),
                        new FlowStepToolboxInformation("Gantt", new string[] {"Annotation"}, GANTT_STEP_ID)
                    };
                }
            }
            // Any other path has no steps.
            return new FlowStepToolboxInformation[0];
    }

        #region IFlowEntityFactory Members

        /// <summary>
        /// The id is tested against each known constant in turn; an unknown id returns null.
        /// </summary>
        public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (stepId == "a-s:legend")
            {
                return new ChartLegendStep();
            }

            if (stepId == "a-s:vbar")
            {
                return new VerticalBarChartStep();
            }

            if (stepId == "a-s:hbar")
            {
                return new HorizontalBarChartStep();
            }

            if (stepId == "a-s:semicircle")
            {
                return new SemiCircleChartStep();
            }

            if (stepId == "a-s:pie")
            {
                return new PieChartStep();
            }

            if (stepId == "a-s:ring")
            {
                return new RingChartStep();
            }

            if (stepId == "a-s:column")
            {
                return new ColumnChartStep();
            }

            if (stepId == "a-s:lineschart")
            {
                return new LinesChartStep();
            }

            if (stepId == "a-s:barschart")
            {
                return new BarsChartStep();
            }

            if (stepId == "a-s:image")
            {
                return new ImageAnnotationStep();
            }
            if (stepId == "a-s:label-large")
            {
                // The three label sizes differ only in the two constructor arguments: large uses
                // 48 and true, medium 24 and true, small 18 and false.
                return new LabelAnnotationStep(48, true);
            }
            if (stepId == "a-s:label-medium")
            {
                return new LabelAnnotationStep(24, true);
            }
            if (stepId == "a-s:label-small")
            {
                return new LabelAnnotationStep(18, false);
            }
            if(stepId == "a-s:rich_label")
            {
                return new RichTextAnnotationStep();
            }
            if(stepId == "a-s:arrow")
            {
                return new ArrowAnnotationStep();
            }
            if(stepId == "a-s:line")
            {
                return new LineAnnotationStep();
            }
            // For shape ids, the text after the last ':' is parsed as a FlowStepShapeType name. A
            // name not in the enum makes Enum.Parse throw an ArgumentException. The new step is
            // given an empty flowStepName.
            if (stepId.StartsWith("ds-s:"))
            {
                string val = stepId.Split(':').LastOrDefault();
                return new ShapeStep((FlowStepShapeType)Enum.Parse(typeof(FlowStepShapeType), val))
                {
                    flowStepName = "",
                };
            }
            if(stepId == AnnotationStepsStepFactory.GANTT_STEP_ID)
            {
                return new GanttChartStep();
            }

            return null;
        }

        /// <summary>
        /// maxRecords is not applied. Only the Annotation and Shapes lists are searched, so chart
        /// steps never appear in search results; {"Shapes"} alone still matches the Shapes branch
        /// because it ends in "Shapes".
        /// </summary>
        public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            var res = new List<FlowStepToolboxInformation>();
            res.AddRange(this.GetStepsInformation(new string[] { "Annotation" }, flowId, folderId));
            res.AddRange(this.GetStepsInformation(new string[] { "Shapes" }, flowId, folderId));
            // The match is a case-insensitive substring test on Label under the current culture,
            // with a null Label treated as empty; a null searchString throws.
            return res.Where(o => (o.Label ?? "").ToLower().Contains(searchString.ToLower())).ToArray();
        }

        public FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }
        public FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
        #endregion
    }
}

/*
 * Supplies toolbox entries for business metrics: one root category, whose subcategories and steps
 * come from a BusinessMetricCategory positioned at the dot-joined path of the selected toolbox
 * nodes. Sub-items typed as BusinessMetricCategory become subcategories, and every other sub-item
 * becomes a step whose id is "metstep:" plus the path and item name. CreateStep turns such an id
 * back into a BusinessMetricValueDisplay, while the search, data-description, anchor and favorite
 * lookups return empty arrays.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Statistics;
using System;
using System.Linq;
using TorveNor;

namespace TorveNor.Design.Flow.DiagramTile
{
    public class BusinessMetricStepFactory : IFlowEntityFactory
    {
        /// <summary>
        /// Root label. GetSubCategories and GetStepsInformation only answer for node paths whose
        /// first element equals it.
        /// </summary>
        const string rootId = "Business Metrics";

        public string[] GetRootCategories(string flowId, string folderId)
        {
            return new[] { rootId };
        }

        public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // An empty node array gives no first element, so it yields no subcategories. The root
            // label stays in the path passed to SetPath, e.g. {"Business Metrics","Sales"} gives
            // "Business Metrics.Sales".
            if (nodes.FirstOrDefault() == rootId)
            {
                BusinessMetricCategory c = new BusinessMetricCategory();
                c.SetPath(string.Join(".", nodes));
                // Keeps only nested categories, compared by full type name, and returns their
                // names as the next folder level.
                return c.GetSubItems()
                    .Where(i => i.Type.GetTypeName() == typeof(BusinessMetricCategory).FullName)
                    .Select(ii => ii.Name).ToArray();
            }
            return new string[0];
        }
        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // The root alone (one node) lists no steps, so steps appear only once a subcategory
            // under the root is selected.
            if (nodes == null || nodes.Length == 1 || nodes.FirstOrDefault() != rootId)
                return new FlowStepToolboxInformation[0];

            BusinessMetricCategory c = new BusinessMetricCategory();
            c.SetPath(string.Join(".", nodes));
            return c.GetSubItems()
                    .Where(i => i.Type.GetTypeName() != typeof(BusinessMetricCategory).FullName)
                    .Select(ii => new FlowStepToolboxInformation(ii.Name, nodes, "metstep:" + string.Join(".", nodes) + "." + ii.Name)).ToArray();
        }
        public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // Ids without the prefix are not ones built by GetStepsInformation and yield null.
            if (!stepId.StartsWith("metstep:"))
                return null;
            // The text after the last colon is the full metric path. The display name joins the
            // last node with the path's last segment, e.g. "Sales Revenue" for the id above.
            return new BusinessMetricValueDisplay(stepId.Split(':').LastOrDefault())
            {
                flowStepName = nodes.LastOrDefault() + " " + 
                    stepId.Split(':').LastOrDefault().Split('.').LastOrDefault()
            };
        }



        public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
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
    }
}

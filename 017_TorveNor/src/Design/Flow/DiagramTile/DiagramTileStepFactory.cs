/*
 * Supplies the fixed "Steps" toolbox category for diagram tiles and builds the step chosen from
 * it. GetStepsInformation tags four entries (swimlane, start, end and a metric value step) with
 * ids that CreateStep maps back to new instances. There are no subcategories, and the search,
 * data-description, anchor and favorite lookups return empty arrays.
 */
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.DiagramTile
{
    public class DiagramTileStepFactory : IFlowEntityFactory
    {
        const string RootId = "Steps";

        public string[] GetRootCategories(string flowId, string folderId)
        {
            return new[] { RootId };
        }

        public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return new string[0];
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Only the exact one-node path {"Steps"} lists entries; null, deeper or other paths
            // give none.
            if (nodes == null || nodes.Length != 1 || nodes[0] != RootId)
                return new FlowStepToolboxInformation[0];

            List<FlowStepToolboxInformation> infos = new List<FlowStepToolboxInformation>();
            infos.Add(new FlowStepToolboxInformation("Swimlane", nodes, "create_swimlane"));
            infos.Add(new FlowStepToolboxInformation("Start", nodes, "create_start"));
            infos.Add(new FlowStepToolboxInformation("End", nodes, "create_end"));

            // "Step" creates a BusinessMetricValueDisplay without a metric path, unlike the
            // "metstep:" ids handled by BusinessMetricStepFactory.
            infos.Add(new FlowStepToolboxInformation("Step", nodes, "create_step"));

            return infos.ToArray();
        }
        /// <summary>
        /// Ids are compared exactly and case-sensitively; nodes and additionalInfo are not used.
        /// </summary>
        public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (stepId == "create_swimlane")
            {
                return new SwimLaneStep();
            }
            else if (stepId == "create_start")
            {
                return new DiagramTileStartStep();
            }
            else if (stepId == "create_end")
            {
                return new DiagramTileEndStep();
            }
            else if (stepId == "create_step")
            {
                return new BusinessMetricValueDisplay();
            }
            // Any other id, including null, returns null.
            return null;
        }

        public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            // no search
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

/*
 * Supplies the toolbox tree for webhook trigger steps. The root category Integration has one
 * subcategory, WebHooks. Asking for steps at that path lists one entry per webhook folder that has
 * extension data, and CreateStep turns a step id into a WebHookTriggerStep. Favorites and search
 * always return nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.WebHooks
{
    /// <summary>
    /// Return webhook element in the Integration tab
    /// </summary>
    public class WebHookStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// Creates a step only when stepId is non-empty and the last node is WebHooks, for example
        /// [Integration, WebHooks]. The step treats the id as its trigger folder id, and any other
        /// request returns null.
        /// </summary>
        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (!string.IsNullOrEmpty(stepId) && nodes != null && nodes.Length > 0 && nodes[nodes.Length - 1] == "WebHooks")
            {
                return new WebHookTriggerStep(stepId);
            }
            return null;
        }
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new[] { "Integration" };
        }
        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            List<FlowStepToolboxInformation> stepToolboxInformationList = new List<FlowStepToolboxInformation>();

            // Only the exact two-level path with WebHooks as its second node yields steps; the
            // first node is not checked here.
            if (nodes.Length == 2 && nodes[1] == "WebHooks")
            {
                stepToolboxInformationList.AddRange(GetWebHookStepInformation(nodes));
            }

            return stepToolboxInformationList.ToArray();

        }
        private IEnumerable<FlowStepToolboxInformation> GetWebHookStepInformation(string[] nodes)
        {
            List<FlowStepToolboxInformation> stepToolboxInformationList = new List<FlowStepToolboxInformation>();

            // Loads every folder whose entity_folder_id field equals the fixed value shown.
            // Folders without ExtensionData are skipped below.
            Folder[] getWebHookFolders = new ORM<Folder>().Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "WEBHOOKS FOLDER ID") }, false, false);
            foreach (Folder folder in getWebHookFolders)
            {
                if (folder.ExtensionData != null)
                {
                    // Each entry is labeled with the folder name and carries the folder id.
                    stepToolboxInformationList.Add(new FlowStepToolboxInformation(folder.FolderName, nodes, folder.FolderID){
                    });
                }
            }
            return stepToolboxInformationList;
        }
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[] { };
            }
            // Only the single-node path [Integration] has children; null, deeper or other paths
            // get an empty array.
            if (nodes.Length == 1 && nodes[0] == "Integration")
            {
                return new[] { "WebHooks" };
            }
            return new string[] { };
        }
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];

        }

    }
}

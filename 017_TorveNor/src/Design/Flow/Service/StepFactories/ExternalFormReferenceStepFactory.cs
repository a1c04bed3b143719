/*
 * Supplies toolbox entries for stored external form references, shown under "Designer Entities" >
 * "Forms [Interaction]". Folders come from the configuration storage service. GetStepsInformation
 * looks up the folder id cached for the selected node path, fetches that folder's references
 * through the ORM, and puts each reference id into a step id after a fixed prefix. CreateStep
 * strips that prefix to build an ExternalFormReferenceStep.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.ExternalForm;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class ExternalFormReferenceStepFactory : AbstractORMEntityFactory<ExternalFormReference>
    {
        const string ROOT = "Designer Entities";
        const string SUB = "Forms [Interaction]";
        /// <summary>
        /// Marks step ids owned by this factory, with the reference id following it. A reference id
        /// R becomes "_extFormRef:R".
        /// </summary>
        const string STEPS_PREFIX = "_extFormRef:";
        
        public ExternalFormReferenceStepFactory(string rootFolderId, bool? includeCurrentFolder = default, bool? showParentFolder = default, bool? showRootFolder = default) : 
            base(rootFolderId, includeCurrentFolder, showParentFolder, showRootFolder) { }

        protected override string[] RootFolderName => new [] { ROOT, SUB };

        /// <summary>
        /// Any id without the prefix, or a null id, returns null so another factory can claim it.
        /// </summary>
        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (stepId != null && stepId.StartsWith(STEPS_PREFIX))
            {
                // Replace removes every occurrence of the prefix, not only the leading one, before
                // the rest is used as the reference id.
                return new ExternalFormReferenceStep(stepId.Replace(STEPS_PREFIX, string.Empty));
            }

            return null;
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Only node paths for which a folder id has been cached produce entries. Any other
            // path, and a null or empty path, returns an empty array, never null.
            if (nodes == null || nodes.Length == 0 || !cachedFolderIds.ContainsKey(nodes))
            {
                return new FlowStepToolboxInformation[0];
            }

            string designerEntityId = cachedFolderIds[nodes];
            if (!string.IsNullOrEmpty(designerEntityId))
            {
                var orm = new ORM<ExternalFormReference>();
                // Filters on the entity_folder_id column, so only references stored directly in
                // that folder are listed.
                var entities = orm.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals,
                    designerEntityId));
                if (entities != null && entities.Length > 0)
                {
                    List<FlowStepToolboxInformation> ret = new List<FlowStepToolboxInformation>();

                    foreach (ExternalFormReference referenceStep in entities)
                    {
                        // The display name is the entity name followed by "[External Form
                        // Reference]", and the entry sits at the selected node path.
                        ret.Add(new FlowStepToolboxInformation(referenceStep.EntityName + "[External Form Reference]", nodes,
                            $"{STEPS_PREFIX}{referenceStep.ExternalFormReferenceId}"));
                    }

                    return ret.ToArray();
                }
            }

            return new FlowStepToolboxInformation[0];
        }

        protected override FlowStepToolboxInformation[] GetInfoForEntity(ExternalFormReference entity, string[] nodes, string designerEntityId)
        {
            return null;
        }

        /// <summary>
        /// Each Folder is turned into a name/id pair, and a null result from the service becomes an
        /// empty array.
        /// </summary>
        protected override Storage<string, string>[] GetSubFolders(string folderId)
        {
            //If no folder was selected we wanna show the rootfodlers
            if (string.IsNullOrWhiteSpace(folderId))
            {
                // Null, empty and whitespace-only ids all take this branch. It returns only root
                // folders that contain external form references.
                return (ConfigurationStorageService.Instance.FindRootFoldersWithExternalFormReferences(UserContextHolder.GetCurrent()) ??
                        new Folder[0])
                       .Select(f => new Storage<string, string>(f.EntityName, f.FolderID)).ToArray();
            }
            
            // Otherwise only sub-folders of folderId that contain external form references are
            // returned.
            return (ConfigurationStorageService.Instance.FindSubFoldersWithExternalFormReferences(UserContextHolder.GetCurrent(), folderId) ??
                    new Folder[0])
                .Select(f => new Storage<string, string>(f.EntityName, f.FolderID)).ToArray();
        }

    }
}

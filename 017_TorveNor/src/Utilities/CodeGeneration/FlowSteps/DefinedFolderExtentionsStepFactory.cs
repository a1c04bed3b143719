/*
 * Lists user-defined folder extension types in the toolbox under User Defined Types / Folder
 * Extensions and builds create, edit, delete and get steps for them. Browsing and caching follow
 * the same path-by-path scheme as the folder entity factory. GetSubCategories fills a cache from
 * path to full type name, and GetStepsInformation reads that cache and emits ids of the form
 * fldext_action$FullName. CreateStep maps those ids back to step classes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    public class DefinedFolderExtentionsStepFactory : BaseFlowEntityFactory
    {
        private const string SUB = "User Defined Types";
        private const string ROOT = "Folder Extensions";
        /// <summary>
        /// Keyed by [SUB, ROOT, label], with equality decided by StringArrayComparer. Only
        /// GetSubCategories fills it, and nothing here ever clears it.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;

        public DefinedFolderExtentionsStepFactory()
            : base()
        {
            this.cachedDefinedDataTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }

        #region BaseFlowExtentionsFactory Implementation



        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { DefinedFolderExtentionsStepFactory.SUB };
        }

        /// <summary>
        /// Example: [SUB] returns [ROOT], and [SUB, ROOT] lists every extension type by name. A
        /// third level, or a second node other than ROOT, returns nothing.
        /// </summary>
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[0];
            }
            else if (nodes.Length == 1 && nodes[0] != DefinedFolderExtentionsStepFactory.SUB)
            {
                return new string[0];
            }
            else if (nodes.Length >= 2 && nodes[1] != DefinedFolderExtentionsStepFactory.ROOT)
            {
                return new string[0];
            }
            else if (nodes.Length == 1)
            {
                return new string[] { DefinedFolderExtentionsStepFactory.ROOT };
            }
            else if (nodes[nodes.Length - 1] == DefinedFolderExtentionsStepFactory.ROOT)
            {
                //okay this will get long
                ORM<FolderExtensionDataStructure> orm = new ORM<FolderExtensionDataStructure>();
                List<string> result = new List<string>();

                FolderExtensionDataStructure[] currentStructures = orm.Fetch(false, false);

                //we need to check for duplictes!
                IEnumerable<string> dupKeys = (currentStructures ?? new FolderExtensionDataStructure[0])
                  .GroupBy(x => x.DataTypeName)
                  .Where(g => g.Count() > 1)
                  .Select(g => g.Key);

                // A null or empty fetch result leaves the list and the cache unchanged and returns
                // an empty array.
                if (currentStructures != null && currentStructures.Length > 0)
                {
                    foreach (FolderExtensionDataStructure structure in currentStructures)
                    {
                        if (!dupKeys.Contains(structure.DataTypeName))
                        {
                            result.Add(structure.DataTypeName);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { structure.DataTypeName }).ToArray()] = structure.DataTypeFullName;
                        }
                        else
                        {
                            string key = $"{structure.DataTypeName} [{structure.DataTypeNameSpace}]";
                            result.Add(key);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { key }).ToArray()] = structure.DataTypeFullName;

                        }


                    }
                }

                return result.ToArray();
            }

            return new string[0];
        }





        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Steps exist only for a single type, which is a three-node path under SUB and ROOT.
            if (nodes == null || nodes.Length != 3 || nodes[0] != DefinedFolderExtentionsStepFactory.SUB || nodes[1] != DefinedFolderExtentionsStepFactory.ROOT)
            {
                return new FlowStepToolboxInformation[0];
            }

            // This depends on GetSubCategories having listed [SUB, ROOT] on this same instance
            // first.
            if (!this.cachedDefinedDataTypes.ContainsKey(nodes))
            {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();
            string dataDef = this.cachedDefinedDataTypes[nodes];
            if (!string.IsNullOrEmpty(dataDef))
            {
                ORM<FolderExtensionDataStructure> orm = new ORM<FolderExtensionDataStructure>();
                FolderExtensionDataStructure dataStructure = orm.Fetch(dataDef, false, false);

                if (dataStructure != null)
                {
                    // The fldext_ prefix keeps these ids apart from the folder entity factory's
                    // create$, edit$ and similar prefixes.
                    result.Add(new FlowStepToolboxInformation($"Create {dataStructure.DataTypeName}", nodes, @"fldext_create$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Edit {dataStructure.DataTypeName}", nodes, @"fldext_edit$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Delete {dataStructure.DataTypeName}", nodes, @"fldext_delete$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Get {dataStructure.DataTypeName}", nodes, @"fldext_getById$" + dataStructure.DataTypeFullName));
                }
            }



            return result.ToArray();
        }


        /// <summary>
        /// This factory returns no search results or favorites. Its steps are listed only through
        /// GetStepsInformation.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // A null id, or one without a '$', gives fewer than two parts and yields null.
            string[] nodeSplit = (stepId ?? string.Empty).Split('$');

            if (nodeSplit.Length < 2)
            {
                return null;
            }

            // The text between the first and second '$' is the full type name written by
            // GetStepsInformation.
            string definitionId = nodeSplit[1];
            if (stepId.StartsWith("fldext_create$"))
            {
                return new CreateDefinedFolderExtentionStep(definitionId);
            }
            if (stepId.StartsWith("fldext_edit$"))
            {
                return new EditDefinedFolderExtentionStep(definitionId);
            }
            if (stepId.StartsWith("fldext_delete$"))
            {
                return new DeleteDefinedFolderExtensionStep(definitionId);
            }
            if (stepId.StartsWith("fldext_getById$"))
            {
                return new GetDefinedFolderExtentionStep(definitionId);
            }

            // Unrecognized prefixes yield null.
            return null;
        }

        #endregion
    }
}

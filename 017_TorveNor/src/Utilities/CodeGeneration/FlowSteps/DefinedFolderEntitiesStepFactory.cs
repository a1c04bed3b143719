/*
 * Lists user-defined folder entity types in the toolbox under the path User Defined Types /
 * Entities and builds flow steps for them. GetSubCategories reads every FolderEntityDataStructure
 * and remembers, for each full toolbox path, the type's full name. GetStepsInformation uses that
 * cache to fetch the structure, then lists step ids of the form prefix$FullName, plus one
 * access$FullName$PatternId entry per stored access pattern. CreateStep splits such an id on '$'
 * and picks the step class by its prefix. GetStepsInformation finds a type only after
 * GetSubCategories has listed its parent path on the same instance.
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
    public class DefinedFolderEntitiesStepFactory : BaseFlowEntityFactory
    {
        private const string SUB = "User Defined Types";
        private const string ROOT = "Entities";
        /// <summary>
        /// Maps a full toolbox path, such as [SUB, ROOT, label], to the structure's full type name.
        /// The StringArrayComparer passed in the constructor decides key equality, since arrays on
        /// their own compare by reference.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;

        public DefinedFolderEntitiesStepFactory()
            : base()
        {
            this.cachedDefinedDataTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }

        #region BaseFlowEntitiesFactory Implementation



        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { DefinedFolderEntitiesStepFactory.SUB };
        }

        /// <summary>
        /// Walks one level at a time. Null gives nothing, [SUB] gives [ROOT], [SUB, ROOT] lists the
        /// defined types, and a second node other than ROOT or a third level gives an empty array.
        /// For two or more nodes only the second and last nodes are checked.
        /// </summary>
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[0];
            }
            else if (nodes.Length == 1 && nodes[0] != DefinedFolderEntitiesStepFactory.SUB)
            {
                return new string[0];
            }
            else if (nodes.Length >= 2 && nodes[1] != DefinedFolderEntitiesStepFactory.ROOT)
            {
                return new string[0];
            }
            else if (nodes.Length == 1)
            {
                return new string[] { DefinedFolderEntitiesStepFactory.ROOT };
            }
            else if (nodes[nodes.Length - 1] == DefinedFolderEntitiesStepFactory.ROOT)
            {
                //okay this will get long
                ORM<FolderEntityDataStructure> orm = new ORM<FolderEntityDataStructure>();
                List<string> result = new List<string>();

                FolderEntityDataStructure[] currentStructures = orm.Fetch(false, false);

                //we need to check for duplictes!
                IEnumerable<string> dupKeys = (currentStructures ?? new FolderEntityDataStructure[0])
                        .GroupBy(x => x.DataTypeName)
                        .Where(g => g.Count() > 1)
                        .Select(g => g.Key);

                if (currentStructures != null && currentStructures.Length > 0)
                {
                    foreach (FolderEntityDataStructure structure in currentStructures)
                    {

                        if (!dupKeys.Contains(structure.DataTypeName))
                        {
                            result.Add(structure.DataTypeName);
                            // The cache key is the requested path plus the shown label, which
                            // matches the three-node path [SUB, ROOT, label] that
                            // GetStepsInformation looks up.
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { structure.DataTypeName }).ToArray()] = structure.DataTypeFullName;
                        }
                        else
                        {
                            // Example: two types named Order in namespaces A and B appear as
                            // "Order [A]" and "Order [B]", and each is cached to its own full
                            // name.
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
            // Only a third-level path under SUB and ROOT names a single type.
            if (nodes == null || nodes.Length != 3 || nodes[0] != DefinedFolderEntitiesStepFactory.SUB || nodes[1] != DefinedFolderEntitiesStepFactory.ROOT)
            {
                return new FlowStepToolboxInformation[0];
            }

            // A path not cached by an earlier GetSubCategories call on this instance yields no
            // steps.
            if (!this.cachedDefinedDataTypes.ContainsKey(nodes))
            {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();
            string dataDef = this.cachedDefinedDataTypes[nodes];
            if (!string.IsNullOrEmpty(dataDef))
            {
                ORM<FolderEntityDataStructure> orm = new ORM<FolderEntityDataStructure>();
                // The structure is fetched again by full name, so the listed ids use the stored
                // DataTypeFullName.
                FolderEntityDataStructure dataStructure = orm.Fetch(dataDef, false, false);

                if (dataStructure != null)
                {
                    // Every id is a prefix, a '$', then the full type name. CreateStep reads the
                    // part after the first '$' as the definition id.
                    result.Add(new FlowStepToolboxInformation("Create", nodes, "create$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation("Edit", nodes, "edit$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation("Selective Update", nodes, "defniedEntityselectiveUpdate$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Delete {dataStructure.DataTypeName}", nodes, "delete$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation("Add to Folder By Flow Tracking Id", nodes, "addflow$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Get All {dataStructure.DataTypeName}", nodes, "getAll$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Get {dataStructure.DataTypeName} By Id", nodes, "getById$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Fetch By Name", nodes, "getByName$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation("Fetch All By Folder Id", nodes, "getByFolderId$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation("Fetch By Name and Folder Id", nodes, "getByNameAndFolderId$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation($"Get Edit Copy Of {dataStructure.DataTypeName}", nodes, "editcopydd$" + dataStructure.DataTypeFullName));

                    ORM<DefinedDataAccessPattern> acceptPatternOrm = new ORM<DefinedDataAccessPattern>();
                    // Patterns are matched where data_type_name equals the full type name. Each
                    // pattern becomes its own toolbox entry, carrying the pattern id as a third
                    // '$' segment.
                    DefinedDataAccessPattern[] accessPatterns = acceptPatternOrm.Fetch(new WhereCondition[] {
                        new FieldWhereCondition("data_type_name", QueryMatchType.Equals, dataDef)
                    }, false, false);


                    if (accessPatterns != null && accessPatterns.Length > 0)
                    {
                        foreach (DefinedDataAccessPattern accessPattern in accessPatterns)
                        {
                            result.Add(new FlowStepToolboxInformation(accessPattern.AccessStepName, nodes, "access$" + dataStructure.DataTypeFullName + "$" + accessPattern.DefinedDataAccessPatternId));
                        }
                    }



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
            // A null id splits into one empty part and returns null below, so the StartsWith calls
            // never see null. Example: "access$My.Order$7" splits into access, My.Order and 7.
            string[] nodeSplit = (stepId ?? string.Empty).Split('$');

            if (nodeSplit.Length < 2)
            {
                return null;
            }

            string definitionId = nodeSplit[1];
            // Each prefix ends with '$', so no prefix matches another. This holds for edit$
            // against editcopydd$ and for getByName$ against getByNameAndFolderId$.
            if (stepId.StartsWith("create$"))
            {
                return new CreateDefinedFolderEntityStep(definitionId);
            }

            if (stepId.StartsWith("edit$"))
            {
                return new EditDefinedFolderEntityStep(definitionId);
            }

            if (stepId.StartsWith("defniedEntityselectiveUpdate$"))
            {
                return new SelectiveUpdateDefinedFolderEntityStep(definitionId);
            }

            if (stepId.StartsWith("delete$"))
            {
                return new DeleteDefinedFolderEntityStep(definitionId);
            }

            if (stepId.StartsWith("addflow$"))
            {
                return new AddDefinedEntityToFlowFolderEntityStep(definitionId);
            }

            if (stepId.StartsWith("getAll$")) 
            {
                return new GetAllFolderDefinedEntitiesStep(definitionId);
            }

            if (stepId.StartsWith("getById$"))
            {
                return new GetByIDFolderDefinedEntitiesStep(definitionId);
            }

            if (stepId.StartsWith("getByName$"))
            {
                return new GetByNameFolderDefinedEntitiesStep(definitionId);
            }

            if (stepId.StartsWith("getByFolderId$"))
            {
                return new GetAllByEntityFolderIdFolderDefinedEntitiesStep(definitionId);
            }

            if (stepId.StartsWith("getByNameAndFolderId$"))
            {
                return new GetByNameAndIdFolderDefinedEntitiesStep(definitionId);
            }

            if (stepId.StartsWith("access$"))
            {
                // The third segment is the access pattern id that GetStepsInformation appended.
                return new DefinedDataAccessPatternStep<FolderEntityDataStructure>(nodeSplit[2], definitionId);
            }

            if (stepId.StartsWith("editcopydd$"))
            {
                return new GetEditCopyOfEntity<FolderEntityDataStructure>(definitionId);
            }

            // Unknown prefixes yield null.
            return null;
        }

        #endregion
    }
}

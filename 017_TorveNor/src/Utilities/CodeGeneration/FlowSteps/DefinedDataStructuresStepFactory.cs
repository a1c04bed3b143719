/*
 * Fills the flow designer's toolbox with steps for defined data structures that are stored in the
 * database. The tree has three levels: "User Defined Types", then "Defined Data Structures
 * [Advanced]", then one leaf for each structure. GetSubCategories builds the leaf labels, adding
 * the namespace to names that collide, and caches each leaf's full path against the type's full
 * name. GetStepsInformation uses that cache to list seven built-in steps plus one step for each
 * access pattern stored for the type. Step IDs are '$'-separated, and CreateStep checks the node
 * path and parses the ID back into a generic step for DefinedDataStructure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.CodeGeneration.FlowSteps;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Data.Messaging;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    public class DefinedDataStructuresStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// The top-level label; GetRootCategories returns only this name.
        /// </summary>
        private const string SUB = "User Defined Types";
        /// <summary>
        /// The second-level label under which each defined structure gets its own leaf.
        /// </summary>
        private const string ROOT = "Defined Data Structures [Advanced]";

        /// <summary>
        /// Maps a leaf's whole node path to the type's full name. With a default comparer, the
        /// separate nodes array passed to GetStepsInformation would never match a key built here.
        /// Entries are only added or overwritten.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;

        public DefinedDataStructuresStepFactory()
        {
            this.cachedDefinedDataTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[]{
                SUB
            };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // Invalid paths give no children, e.g. ["Other"] or ["User Defined Types", "Case
            // Entity"].
            if (nodes == null)
            {
                return new string[0];
            }

            if(nodes.Length == 1 && nodes[0] != SUB)
            {
                return new string[0];
            }

            if (nodes.Length >= 2 && nodes[1] != ROOT)
            {
                return new string[0];
            }

            // UserTypes
            if (nodes.Length == 1)
            {
                // A one-element path ["User Defined Types"] has the single child ROOT.
                return new string[] { ROOT };
            }

            if (nodes[nodes.Length - 1] == ROOT)
            {
                var ORM = new ORM<DefinedDataStructure>();
                List<string> result = new List<string>();
                // Only structures whose storage_option equals DatabaseStored are listed, so
                // structures with other storage options never appear in this tree.
                var rawDataStructures = ORM.Fetch(new WhereCondition[] { new FieldWhereCondition("storage_option", QueryMatchType.Equals, StorageOption.DatabaseStored) });
                // Collects names shared by more than one listed structure. It is a deferred query,
                // so each Contains call below groups the array again.
                var allDuplicateNames = (rawDataStructures ?? new DefinedDataStructure[0]).GroupBy(x => x.DataTypeName).Where(g => g.Count() > 1).Select(g => g.Key);

                if (rawDataStructures != null && rawDataStructures.Length > 0)
                {
                    foreach (var dataStructure in rawDataStructures)
                    {
                        if (!allDuplicateNames.Contains(dataStructure.DataTypeName))
                        {
                            // A unique name is used as its own label, e.g. "Order".
                            result.Add(dataStructure.DataTypeName);
                            // The key is the parent path plus the label, e.g. ["User Defined
                            // Types", "Defined Data Structures [Advanced]", "Order"].
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { dataStructure.DataTypeName }).ToArray()] = dataStructure.DataTypeFullName;
                        }
                        else
                        {
                            // Colliding names get their namespace added, e.g. two "Order" types in
                            // namespaces A and B become "Order [A]" and "Order [B]".
                            var valueForDropDown = dataStructure.DataTypeName + " [" + dataStructure.DataTypeNameSpace + "]";
                            result.Add(valueForDropDown);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { valueForDropDown }).ToArray()] = dataStructure.DataTypeFullName;

                        }
                    }
                }


                return result.ToArray();
            }
            // Longer paths, such as a leaf itself, have no children.
            return new string[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Only a three-element leaf path inside this tree can have steps.
            if (nodes == null || nodes.Length != 3)
            {
                return new FlowStepToolboxInformation[0];
            }
            else if (nodes[0] != SUB)
            {
                return new FlowStepToolboxInformation[0];
            }
            else if (nodes[1] != ROOT)
            {
                return new FlowStepToolboxInformation[0];
            }
            else if (!this.cachedDefinedDataTypes.ContainsKey(nodes))
            {
                return new FlowStepToolboxInformation[0];
            }

            var result = new List<FlowStepToolboxInformation>();
            string typeFullName = this.cachedDefinedDataTypes[nodes];
            if (!string.IsNullOrEmpty(typeFullName))
            {

                var ormDee = new ORM<DefinedDataStructure>();
                // The structure is fetched again by full name; if it no longer exists, no steps
                // are listed, not even the access patterns.
                DefinedDataStructure dataStructure = ormDee.Fetch(typeFullName);

                if (dataStructure != null)
                {
                    // Built in flow steps
                    result.Add(new FlowStepToolboxInformation(string.Format("Create {0}", dataStructure.DataTypeName), nodes, "createdd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Edit {0}", dataStructure.DataTypeName), nodes, "editdd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Selective Update {0}", dataStructure.DataTypeName), nodes, "defniedEntityselectiveUpdatedd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Delete {0}", dataStructure.DataTypeName), nodes, "deletedd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Get All {0}", dataStructure.DataTypeName), nodes, "getAlldd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Get {0} By Id", dataStructure.DataTypeName), nodes, "getByIddd$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Get Edit Copy Of {0}", dataStructure.DataTypeName), nodes, "editcopydd$" + dataStructure.DataTypeFullName));

                    // Access Pattern steps
                    var ormAccessPatterns = new ORM<DefinedDataAccessPattern>();
                    // Patterns are matched on data_type_name equal to the full type name, not the
                    // short display name.
                    var accessSteps = ormAccessPatterns.Fetch(new WhereCondition[] { new FieldWhereCondition("data_type_name", QueryMatchType.Equals, typeFullName) });
                    if(accessSteps != null && accessSteps.Length > 0)
                    {
                        foreach(var accessStep in accessSteps)
                        {
                            // Access IDs have three sections, e.g. "accessdd$Ns.Order$" followed
                            // by the pattern's id, and CreateStep reads that id from the third
                            // section.
                            result.Add(new FlowStepToolboxInformation(accessStep.AccessStepName, nodes, "accessdd$"+ dataStructure.DataTypeFullName + "$" + accessStep.DefinedDataAccessPatternId));
                        }
                    }
                }
            }


            return result.ToArray();
        }

        /// <summary>
        /// This factory offers no favorite steps.
        /// </summary>
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // For example, "getAlldd$Ns.Order" splits into ["getAlldd", "Ns.Order"]. A null ID
            // becomes an empty string, which gives one section and returns null.
            string[] sections = (stepId ?? string.Empty).Split('$');
            if(sections.Length < 2)
            {
                // malformed stepId
                return null;
            }
            // The nodes must be the three-level path of this tree; the leaf label itself is not
            // checked against the cache.
            if (nodes == null || nodes.Length != 3 || nodes[0] != SUB || nodes[1] != ROOT)
            {
                // malformed nodes
                return null;
            }
            // The full type name is always the second section, for access IDs as well as built-in
            // ones.
            string typeFullName = sections[1];
            if (stepId.StartsWith("createdd$"))
            {
                return new CreateDefinedEntityStep<DefinedDataStructure>(typeFullName);
            }else if(stepId.StartsWith("editdd$"))
            {
                return new EditDefinedEntityStep<DefinedDataStructure>(typeFullName);
            }
            else if(stepId.StartsWith("defniedEntityselectiveUpdatedd$"))
            {
                return new SelectiveUpdateDefinedEntityStep<DefinedDataStructure>(typeFullName);
            }
            else if (stepId.StartsWith("deletedd$"))
            {
                return new DeleteDefinedEntityStep<DefinedDataStructure>(typeFullName);
            }
            else if (stepId.StartsWith("getAlldd$"))
            {
                return new GetAllDefinedEntitiesStep<DefinedDataStructure>(typeFullName);
            }
            else if (stepId.StartsWith("getByIddd$"))
            {
                return new GetByIdDefinedEntityStep<DefinedDataStructure>(typeFullName);
            }
            else if (stepId.StartsWith("accessdd$"))
            {
                // Relies on the three-section form built in GetStepsInformation: the pattern id is
                // sections[2], and the type name is passed after it.
                return new DefinedDataAccessPatternStep<DefinedDataStructure>(sections[2], typeFullName);
            }
            else if (stepId.StartsWith("editcopydd$"))
            {
                return new GetEditCopyOfEntity<DefinedDataStructure>(typeFullName);
            }

            // An ID with an unknown prefix creates no step.
            return null;
        }

        /// <summary>
        /// Search always returns nothing, so these steps are reached only through the category
        /// tree.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }
    }
}

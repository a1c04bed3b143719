/*
 * Fills the flow designer's toolbox with steps for case data structures. The tree has three
 * levels: "User Defined Types", then "Case Entity", then one leaf for each CaseDataStructure.
 * GetSubCategories fetches all case structures to build the leaf labels. It also records each
 * leaf's full node path against the type's full name in cachedDefinedDataTypes.
 * GetStepsInformation answers only for paths found in that cache, so a leaf has no steps until
 * GetSubCategories has listed it. Each step ID has the form prefix$typeFullName, and CreateStep
 * splits it on '$' to build the matching step object.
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
    public class DefinedCaseStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// The top-level label; GetRootCategories returns only this name.
        /// </summary>
        private const string SUB = "User Defined Types";
        /// <summary>
        /// The second-level label under which each case structure gets its own leaf.
        /// </summary>
        private const string ROOT = "Case Entity";

        /// <summary>
        /// Keys are whole node paths. With a default comparer, the separate nodes array passed to
        /// GetStepsInformation would never match a key built here. Entries are only added or
        /// overwritten, never removed.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;
        
        public DefinedCaseStepFactory()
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
            // Each path that does not start with SUB, or whose second element is not ROOT, gets no
            // children.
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
                return new string[] { ROOT };
            }

            // Individual UserType
            if (nodes[nodes.Length - 1] == ROOT)
            {
                var ORM = new ORM<CaseDataStructure>();
                List<string> result = new List<string>();
                var rawDataStructures = ORM.Fetch();
                // Collects names shared by more than one structure. It is a deferred query, so
                // each Contains call below groups the array again.
                var allDuplicateNames = (rawDataStructures ?? new CaseDataStructure[0]).GroupBy(x => x.DataTypeName).Where(g => g.Count() > 1).Select(g => g.Key);

                // If the fetch returns nothing, the result is an empty list and no cache entries
                // are written.
                if (rawDataStructures != null && rawDataStructures.Length > 0)
                {
                    foreach (var dataStructure in rawDataStructures)
                    {
                        if (!allDuplicateNames.Contains(dataStructure.DataTypeName))
                        {
                            result.Add(dataStructure.DataTypeName);
                            // The key is the parent path plus the label, e.g. ["User Defined
                            // Types", "Case Entity", "Claim"], which is the same nodes array the
                            // toolbox later sends to GetStepsInformation.
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { dataStructure.DataTypeName }).ToArray()] = dataStructure.DataTypeFullName;
                        }
                        else
                        {
                            // Duplicate names get their namespace added, e.g. two "Claim" types in
                            // namespaces A and B become "Claim [A]" and "Claim [B]", while a
                            // unique "Policy" stays "Policy".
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

                var ormDee = new ORM<CaseDataStructure>();
                // The structure is fetched again by full name; if it no longer exists, the list
                // stays empty.
                CaseDataStructure dataStructure = ormDee.Fetch(typeFullName);

                if (dataStructure != null)
                {
                    // Built in flow steps
                    result.Add(new FlowStepToolboxInformation(string.Format("Create {0}", dataStructure.DataTypeName), nodes, "cfldext_create$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Edit {0}", dataStructure.DataTypeName), nodes, "cfldext_edit$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Selective Update  {0}", dataStructure.DataTypeName), nodes, "cfldext_selectiveUpdate$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Delete {0}", dataStructure.DataTypeName), nodes, "cfldext_delete$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Get {0}", dataStructure.DataTypeName), nodes, "cfldext_getById$" + dataStructure.DataTypeFullName));
                    result.Add(new FlowStepToolboxInformation(string.Format("Get All {0}", dataStructure.DataTypeName), nodes, "cfldext_getAll$" + dataStructure.DataTypeFullName));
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
            // For example, "cfldext_edit$Ns.Claim" splits into ["cfldext_edit", "Ns.Claim"]. A
            // null ID becomes an empty string, which gives one section and returns null.
            string[] sections = (stepId ?? string.Empty).Split('$');
            if (sections.Length < 2)
            {
                // malformed stepId
                return null;
            }
            // Only the text up to any second '$' is used as the type name.
            string typeFullName = sections[1];

            // The nodes argument is not consulted here; the step ID's prefix alone chooses the
            // step class.
            if (stepId.StartsWith("cfldext_create$"))
            {
                return new CreateDefinedFolderExtentionStep(typeFullName);
            }
            else if (stepId.StartsWith("cfldext_edit$"))
            {
                return new EditDefinedFolderExtentionStep(typeFullName);
            }
            else if (stepId.StartsWith("cfldext_delete$"))
            {
                return new DeleteDefinedFolderExtensionStep(typeFullName);
            }
            else if (stepId.StartsWith("cfldext_getById$"))
            {
                return new GetDefinedFolderExtentionStep(typeFullName);
            }
            else if (stepId.StartsWith("cfldext_getAll$"))
            {
                return new GetAllDefinedEntitiesStep<CaseDataStructure>(typeFullName);
            }else if (stepId.StartsWith("cfldext_selectiveUpdate"))
            {
                return new SelectiveUpdateDefinedEntityStep<CaseDataStructure>(typeFullName);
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

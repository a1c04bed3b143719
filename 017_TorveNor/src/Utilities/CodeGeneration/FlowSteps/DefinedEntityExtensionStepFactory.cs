/*
 * Publishes entity extension steps in the flow designer toolbox under the tree "User Defined
 * Types" > "Entity Extensions" > one node per stored extension definition. It also builds the
 * matching step object from a toolbox step id. GetSubCategories lists the definitions and records
 * in cachedDefinedDataTypes which node path maps to which data type full name. GetStepsInformation
 * reads that cache, so it returns steps only for paths already listed. Each offered step id is a
 * prefix, a "$", and the data type full name, which CreateStep splits to pick the step class.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    public class DefinedEntityExtensionStepFactory : BaseFlowEntityFactory
    {
        private const string SUB    =   "User Defined Types";
        private const string ROOT   =   "Entity Extensions";


        /// <summary>
        /// Keys are full node paths such as {SUB, ROOT, "Order_Account"}; the string array comparer
        /// is passed so a freshly built path array can find the stored entry.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;

        public DefinedEntityExtensionStepFactory()
        {
            cachedDefinedDataTypes = new Dictionary<string[], string>(new ServiceLayer.Services.DatabaseIntegration.StringArrayComparer());
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { SUB };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[0];
            }
            // A one-node path other than SUB, or a longer path whose second node is not ROOT, has
            // no children.
            if (nodes.Length == 1 && nodes[0] != SUB)
            {
                return new string[0];
            }
            if (nodes.Length >= 2 && nodes[1] != ROOT)
            {
                return new string[0];
            }

            // add subcategory
            if (nodes.Length == 1)
            {
                return new string[] { ROOT };
            }

            // Only a path ending in ROOT lists definitions; deeper paths are leaves with no
            // subcategories.
            if (nodes[nodes.Length - 1] == ROOT)
            {
                var defined = new ORM<Design.DataStructure.EntityExtensionDataStructure>();
                var results = new List<string>();
                var nonUniqueNames = defined.Fetch(false, false);
                // Display names are DataTypeName + "_" + ExtensionForTypeShortName, and names
                // shared by more than one definition are collected so those entries can be told
                // apart.
                var repeatingShortTypeNames = (nonUniqueNames ?? new Design.DataStructure.EntityExtensionDataStructure[0]).GroupBy(x => x.DataTypeName + "_" + x.ExtensionForTypeShortName).Where(g => g.Count() > 1).Select(g => g.Key);

                if (nonUniqueNames != null && nonUniqueNames.Length > 0)
                {
                    foreach (var definedTypeName in nonUniqueNames)
                    {
                        string name = definedTypeName.DataTypeName + "_" + definedTypeName.ExtensionForTypeShortName;

                        if (!repeatingShortTypeNames.Contains(name))
                        {
                            results.Add(name);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { name }).ToArray()] = definedTypeName.DataTypeFullName;
                        }
                        else
                        {
                            // Clashing names get the namespace appended, giving for example
                            // "Order_Account [Sales]" and "Order_Account [Billing]", so each path
                            // keys its own cache entry.
                            string alternateName = name + " [" + definedTypeName.DataTypeNameSpace + "]";
                            results.Add(alternateName);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { alternateName }).ToArray()] = definedTypeName.DataTypeFullName;
                        }
                    }
                }
                return results.ToArray();
            }
            return new string[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null || nodes.Length != 3 || nodes[0] != SUB || nodes[1] != ROOT)
            {
                return new FlowStepToolboxInformation[0];
            }
            else if (!cachedDefinedDataTypes.ContainsKey(nodes))
            {
                // A path not yet listed by GetSubCategories has no cached type and gets no steps.
                return new FlowStepToolboxInformation[0];
            }
            var results = new List<FlowStepToolboxInformation>();
            string dataType = cachedDefinedDataTypes[nodes];
            if (!string.IsNullOrEmpty(dataType))
            {
                // The definition is fetched again by full name; if it can no longer be found, the
                // node shows no steps.
                var entityExtension = new ORM<Design.DataStructure.EntityExtensionDataStructure>().Fetch(dataType);
                if (entityExtension != null )
                {

                    // Four steps are offered per definition; each id prefix here must match one
                    // checked in CreateStep.
                    results.Add(new FlowStepToolboxInformation(
                        string.Format("Create {0}", entityExtension.DataTypeName), nodes, "entext_create$" + entityExtension.DataTypeFullName
                    ));
                    results.Add(new FlowStepToolboxInformation(
                        string.Format("Edit {0}", entityExtension.DataTypeName), nodes, "entext_edit$" + entityExtension.DataTypeFullName
                    ));
                    results.Add(new FlowStepToolboxInformation(
                        string.Format("Get {0}", entityExtension.DataTypeName), nodes, "entext_getById$" + entityExtension.DataTypeFullName
                    ));
                    results.Add(new FlowStepToolboxInformation(
                        string.Format("Get All {0}", entityExtension.DataTypeName), nodes, "entext_getall$" + entityExtension.DataTypeFullName
                    ));
                }
            }

            return results.ToArray();
        }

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
            // Only the text between the first and second "$" is used as the data type full name,
            // so "entext_edit$A.B.C" yields an EditEntityExtensionStep for "A.B.C"; an id without
            // "$" or with an unknown prefix yields null.
            var stepIdParts = (stepId ?? String.Empty).Split(new char[] { '$' });
            if (stepIdParts.Length < 2)
            {
                return null;
            }

            string dataTypeFullName = stepIdParts[1];

            if (stepId.StartsWith("entext_create$"))
            {
                return new CreateEntityExtensionStep(dataTypeFullName);
            }
            else if (stepId.StartsWith("entext_edit$"))
            {
                return new EditEntityExtensionStep(dataTypeFullName);
            }
            else if (stepId.StartsWith("entext_getById$"))
            {
                return new GetByIdEntityExtensionStep(dataTypeFullName);
            }
            else if (stepId.StartsWith("entext_getall$"))
            {
                return new GetAllEntityExtensionsStep(dataTypeFullName);
            }
            return null;
        }
    }
}

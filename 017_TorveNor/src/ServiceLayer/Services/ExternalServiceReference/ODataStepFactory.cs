/*
 * Supplies the flow designer's toolbox with OData steps and builds step instances from toolbox
 * ids. Categories form a path: "Integration", then a service reference's step category, then its
 * entity name, then an entity set or singleton name. Each lookup fetches the service references
 * again through the ORM. It finds the generated assembly in ODataUtility.ODataAssemblyCache; if
 * the assembly isn't cached, nothing below the service is listed. Toolbox ids join a prefix, the
 * service ID, an entity set or function name, and optionally a bound function name with '$'.
 * CreateStep splits them back to choose the step type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference {
    public class ODataStepFactory : BaseFlowEntityFactory {
        /// <summary>
        /// Reads the stored OData service references that define the toolbox tree.
        /// </summary>
        private readonly ORM<ExternalODataServiceReference> orm = new ORM<ExternalODataServiceReference>();
        private const string ROOT_NODE = "Integration";

        /// <summary>
        /// Favorites and search contribute no OData steps.
        /// </summary>
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId) {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords) {
            return new FlowStepToolboxInformation[0];
        }

        public override string[] GetRootCategories(string flowId, string folderId) {
            return new string[] { ROOT_NODE };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId) {
            // nodes is the path from the root; anything not under "Integration" has no children.
            if (nodes == null || nodes.Length == 0 || nodes[0] != ROOT_NODE) {
                return new string[0];
            }

            ExternalODataServiceReference[] services = this.orm.Fetch(false, false);

            // The set removes duplicate categories; services with a null or empty category are
            // never listed.
            HashSet<string> serviceCategories = new HashSet<string>();
            foreach (ExternalODataServiceReference service in services) {
                if (!string.IsNullOrEmpty(service.StepCategory)) {
                    serviceCategories.Add(service.StepCategory);
                }
            }

            // Depth 1 lists categories, depth 2 lists the services in one category, and depth 3
            // lists that service's entity sets and singletons.
            if (nodes.Length == 1) {
                return serviceCategories.ToArray();
            }

            if (!serviceCategories.Contains(nodes[1])) {
                return new string[0];
            }

            // Matches on category only, so two services with the same entity name in one category
            // are both listed.
            if (nodes.Length == 2) {
                return services
                    .Where(s => s.StepCategory == nodes[1])
                    .Select(s => s.EntityName)
                    .ToArray();
            }

            ExternalODataServiceReference serviceReference = services.FirstOrDefault(s => s.StepCategory == nodes[1] && s.EntityName == nodes[2]);
            if (serviceReference == null) {
                return new string[0];
            }

            // The cache is keyed by the generated assembly's path.
            if (!ODataUtility.ODataAssemblyCache.TryGetValue(serviceReference.GeneratedAssemblyPath, out Assembly assembly)) {
                return new string[0];
            }

            ODataEntitySetInfo[] entitySets = ODataUtility.GetEntitySetInfo(assembly);

            if (nodes.Length == 3) {
                return entitySets.Select(x => x.Property.Name).ToArray();
            }

            // Entity sets are leaves, so deeper paths have no subcategories.
            return new string[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId) {
            // Steps appear at two depths: at the service node (unbound functions) and at an entity
            // set node (bound functions and CRUD operations).
            if (nodes == null || nodes.Length < 3 || nodes[0] != ROOT_NODE) {
                return new FlowStepToolboxInformation[0];
            }

            ExternalODataServiceReference[] services = this.orm.Fetch(false, false);
            ExternalODataServiceReference service = services.FirstOrDefault(s => s.StepCategory == nodes[1] && s.EntityName == nodes[2]);
            if (service == null) {
                return new FlowStepToolboxInformation[0];
            }

            // get the assembly for the step so that we can get its properties; right now just bail out if we can't find the assembly info
            if (!ODataUtility.ODataAssemblyCache.TryGetValue(service.GeneratedAssemblyPath, out Assembly assembly)) {
                return new FlowStepToolboxInformation[0];
            }

            if (nodes.Length == 3) {
                // add unbound function calls
                MethodInfo[] globalFunctionMethods = ODataUtility.FindUnboundFunctions(assembly);
                // For example, service ID 42 with function GetTotals gives the id
                // "OData.CallGlobalFunction$42$GetTotals".
                return globalFunctionMethods.Select(m => new FlowStepToolboxInformation(m.Name, nodes, $"OData.CallGlobalFunction${service.ID}${m.Name}")).ToArray();
            }

            ODataEntitySetInfo entitySetInfo = ODataUtility.FindEntitySetInAssembly(assembly, nodes[3]);
            if (entitySetInfo == null) {
                return new FlowStepToolboxInformation[0];
            }

            if (nodes.Length == 4) {
                List<FlowStepToolboxInformation> steps = new List<FlowStepToolboxInformation>();

                // get bound functions
                MethodInfo[] boundFunctions = entitySetInfo.FindBoundFunctions();
                foreach (MethodInfo boundFunction in boundFunctions) {
                    string stepPrefix = entitySetInfo.IsSingleton ? "OData.CallBoundFunctionSingleton" : "OData.CallBoundFunctionInSet";
                    // For example, "OData.CallBoundFunctionInSet$42$Orders$Ship" has four parts,
                    // which CreateStep requires for bound functions.
                    string stepToolboxId = stepPrefix + "$" + service.ID + "$" + nodes[3] + "$" + boundFunction.Name;
                    steps.Add(new FlowStepToolboxInformation(boundFunction.Name, nodes, stepToolboxId));
                }

                // add entity CRUD operations
                string setOrSingleton = service.ID + "$" + nodes[3];
                // Singletons offer only Get and Update; sets add Get All, Create and Delete, and
                // Get reads by key.
                if (entitySetInfo.IsSingleton) {
                    steps.Add(new FlowStepToolboxInformation("Get Entity", nodes, string.Format("OData.GetSingleton${0}", setOrSingleton)));
                    steps.Add(new FlowStepToolboxInformation("Update Entity", nodes, string.Format("OData.UpdateSingleton${0}", setOrSingleton)));
                } else {
                    steps.Add(new FlowStepToolboxInformation("Get All Entities", nodes, string.Format("OData.GetAll${0}", setOrSingleton)));
                    steps.Add(new FlowStepToolboxInformation("Get Entity", nodes, string.Format("OData.GetByKey${0}", setOrSingleton)));
                    steps.Add(new FlowStepToolboxInformation("Create Entity", nodes, string.Format("OData.Create${0}", setOrSingleton)));
                    steps.Add(new FlowStepToolboxInformation("Update Entity", nodes, string.Format("OData.UpdateInSet${0}", setOrSingleton)));
                    steps.Add(new FlowStepToolboxInformation("Delete Entity", nodes, string.Format("OData.Delete${0}", setOrSingleton)));
                }

                return steps.ToArray();
            }

            return new FlowStepToolboxInformation[0];
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo) {
            // A null id becomes empty, splits to one part and returns null; the third part is an
            // entity set name or, for global functions, a function name.
            string[] stepIdSplit = (stepId ?? string.Empty).Split('$');
            if (stepIdSplit.Length < 3) {
                return null;
            }

            string serviceRefId = stepIdSplit[1];
            // Dispatch uses StartsWith on the prefix.
            if (stepId.StartsWith("OData.GetAll")) {
                return new GetAllODataEntitiesStep(serviceRefId, stepIdSplit[2]);
            } else if (stepId.StartsWith("OData.GetByKey")) {
                return new GetODataEntityStep(serviceRefId, stepIdSplit[2], false);
            } else if (stepId.StartsWith("OData.GetSingleton")) {
                return new GetODataEntityStep(serviceRefId, stepIdSplit[2], true);
            } else if (stepId.StartsWith("OData.Create")) {
                return new CreateODataEntityStep(serviceRefId, stepIdSplit[2]);
            } else if (stepId.StartsWith("OData.UpdateInSet")) {
                return new UpdateODataEntityStep(serviceRefId, stepIdSplit[2], false);
            } else if (stepId.StartsWith("OData.UpdateSingleton")) {
                return new UpdateODataEntityStep(serviceRefId, stepIdSplit[2], true);
            } else if (stepId.StartsWith("OData.Delete")) {
                return new DeleteODataEntityStep(serviceRefId, stepIdSplit[2]);
            } else if (stepId.StartsWith("OData.CallGlobalFunction")) {
                return new CallODataGlobalFunctionStep(serviceRefId, stepIdSplit[2]);
            } else if (stepId.StartsWith("OData.CallBoundFunctionInSet") && stepIdSplit.Length == 4) {
                return new CallODataBoundFunctionStep(serviceRefId, stepIdSplit[2], stepIdSplit[3], false);
            } else if (stepId.StartsWith("OData.CallBoundFunctionSingleton") && stepIdSplit.Length == 4) {
                return new CallODataBoundFunctionStep(serviceRefId, stepIdSplit[2], stepIdSplit[3], true);
            }
            return null;
        }
    }
}

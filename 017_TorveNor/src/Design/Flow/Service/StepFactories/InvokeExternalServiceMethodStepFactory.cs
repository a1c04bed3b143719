/*
 * Toolbox factory for steps that call methods of stored external service references. The category
 * tree is "Integration", then ROOT, then one node per cached service entity name. Each service
 * node lists one step per method in the service's client definition. Step ids take the form
 * "ClassName.MethodName", with "_async" appended when the factory is built in async mode.
 * CreateStep parses that id back, looks the service up by entity_name and builds a synchronous or
 * asynchronous invoke step from the service's settings. Search and favorites return no steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    internal class InvokeExternalServiceMethodStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// The same text is written as a literal in the node checks below, so both must stay equal.
        /// </summary>
        private const string ROOT = "WCF Services";

        /// <summary>
        /// Set once at construction. It decides whether this factory lists and creates "Start …"
        /// async steps or plain synchronous ones.
        /// </summary>
        private bool MakeAsyncStep { get; set; }
        public InvokeExternalServiceMethodStepFactory(bool makeAsync = false)
        {
            MakeAsyncStep = makeAsync;
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { "Integration" };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[] { };
            }
            // For one node, it must be "Integration". For two or more nodes, only the second is
            // checked. An empty array passes both tests and falls through to the service-name
            // list.
            if (nodes != null && (nodes.Length == 1 && nodes[0] != "Integration" || nodes.Length >= 2 && nodes[1] != "WCF Services"))
            {
                return new string[] { };
            }

            //Integration, WCF Services, name
            if (nodes.Length == 1)
            {
                // ["Integration"] yields [ROOT]. ["Integration","WCF Services"] yields every
                // cached service name. Three or more nodes yield nothing.
                return new string[] { ROOT }; 
            }
            else if (nodes.Length >= 3)
            {
                return new string[] { };
            }


            return EntityCache<ExternalServiceReference>.GetCache().AllEntities.Select(s => s.EntityName).ToArray();
        }


        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Steps exist only at depth three, where the third node names a service.
            if (nodes == null || nodes.Length != 3 || nodes[1] != "WCF Services" || String.IsNullOrEmpty(nodes[2]))
            {
                return new FlowStepToolboxInformation[] { };
            }

            var orm = new ORM<ExternalServiceReference>();
            // Fetches at most one reference whose entity_name equals the third node. No match
            // gives an empty toolbox.
            ExternalServiceReference service = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, nodes[2]) }, 1).FirstOrDefault();
            if (service == null)
            {
                return new FlowStepToolboxInformation[] { };
            }

            List<FlowStepToolboxInformation> steps = new List<FlowStepToolboxInformation>();

            foreach (ServiceMethodDefinition m in ExternalServiceReferenceService.GetClientDefinition(service.ExternalServiceReferenceId).Methods)
            {
                // For example, class "Billing" and method "GetInvoice" give id
                // "Billing.GetInvoice", or "Billing.GetInvoice_async" with the name "Start
                // GetInvoice" in async mode.
                string stepId = service.ClassName + "." + m.MethodName;
                if (MakeAsyncStep)
                {
                    stepId += "_async";
                }
                string stepName = MakeAsyncStep ? string.Format("Start {0}", m.MethodName) : m.MethodName;
                // Each step keeps the full node path as its category.
                steps.Add(new FlowStepToolboxInformation(stepName, nodes, stepId));
            }

            return steps.ToArray();
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (nodes == null || nodes.Length != 3 || nodes[1] != "WCF Services" || String.IsNullOrEmpty(nodes[2]))
            {
                return null;
            }
            if (String.IsNullOrEmpty(stepId))
            {
                return null;
            }

            // A synchronous factory refuses ids built for the async variant.
            if (!MakeAsyncStep && stepId.EndsWith("async"))
            {
                return null;
            }

            string name = nodes[2];

            var orm = new ORM<ExternalServiceReference>();
            ExternalServiceReference service = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, nodes[2]) }, 1).FirstOrDefault();
            if (service == null)
            {
                // Unlike the other checks, a missing service reference throws instead of returning
                // null.
                throw new LoggedException("service reference " + name + " was not found");
            }

            int j = stepId.LastIndexOf('.');
            // Rejects ids with no dot, a leading dot or a trailing dot. The increment below then
            // points j at the method name's first character.
            if (j == -1 || j == 0 || j == stepId.Length - 1)
            {
                return null;
            }

            j++;

            if (MakeAsyncStep)
            {
                int k = stepId.IndexOf("_async");
                if (k == -1)
                {
                    return null;
                }

                // For "Billing.GetInvoice_async", j is 8 and k is 18, so the method name is
                // Substring(8, 10) = "GetInvoice".
                string methodName = stepId.Substring(j, k - j);
                // When the specified binding is enabled, the binding the user gave is used instead
                // of the one taken from the service metadata.
                return new InvokeExternalServiceMethodAsyncStep(service.ClassName, methodName, service.UseSpecifiedBinding ? service.MetaDataBinding  : service.Binding, service.ListenUri, service.DefaultCredentials, service.AgentId, service.ExternalServiceReferenceId, service.HttpHeaders);
            }
            else
            {
                // The synchronous method name is everything after the last dot.
                string methodName = stepId.Substring(j);
                return new InvokeExternalServiceMethodStep(service.ClassName, methodName, service.UseSpecifiedBinding ? service.MetaDataBinding  : service.Binding, service.ListenUri, service.DefaultCredentials, service.AgentId, service.ExternalServiceReferenceId, service.HttpHeaders);
            }
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            // This factory takes part in neither search nor favorites. Both return empty arrays.
            return new FlowStepToolboxInformation[] { };
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[] { };
        }
    }
}

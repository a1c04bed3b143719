/*
 * Supplies toolbox entries and step instances for calling methods of configured external web
 * service references, under the path Integration > Web Services > reference name. GetSubCategories
 * walks that three-level tree, and GetStepsInformation lists one entry per method of the named
 * reference. CreateStep parses the id built there back into a step. A constructor flag switches
 * the whole factory between plain and async steps, which changes both the ids it emits and the ids
 * it accepts, so a plain instance and an async instance reject each other's ids. Search and
 * favorites return nothing.
 */
using System;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Service.StepFactories
{

    internal class InvokeExternalWebServiceMethodStepFactory : BaseFlowEntityFactory
    {
        const String ROOT = "Web Services";

        /// <summary>
        /// When true, ids get a trailing "|async" part, labels get a "Start " prefix, and
        /// CreateStep builds InvokeExternalWebServiceMethodAsyncStep.
        /// </summary>
        private bool MakeAsyncStep { get; set; } = false;

        public InvokeExternalWebServiceMethodStepFactory(bool makeAsync = false)
        {
            MakeAsyncStep = makeAsync;
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { "Integration" };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null) return new String[0];

            if (nodes != null)
            {
                // A one-node path must be the Integration root, and any deeper path must have Web
                // Services as its second node.
                if (nodes.Length == 1 && nodes[0] != "Integration") return new String[0];
                if (nodes.Length >= 2 && nodes[1] != ROOT) return new String[0];
            }

            // Example: [Integration] yields [Web Services], [Integration, Web Services] yields the
            // reference names, and three or more nodes are leaves with no children.
            if (nodes.Length == 1) return new String[] { ROOT };
            if (nodes.Length >= 3) return new String[0];

            AbstractUserContext context = UserContextHolder.GetCurrent();
            return ExternalServiceReferenceService.Instance.GetWebServiceReferencesNames(context) ?? new String[0];
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Only a leaf path that names an existing reference has steps. Unknown names give an
            // empty list.
            if (nodes == null || nodes.Length != 3 || nodes[1] != ROOT || String.IsNullOrEmpty(nodes[2])) return new FlowStepToolboxInformation[0];
            AbstractUserContext context = UserContextHolder.GetCurrent();
            ExternalWebServiceReference reference = ExternalServiceReferenceService.Instance.GetWebServiceReferenceByName(context, nodes[2]);
            if (reference == null) return new FlowStepToolboxInformation[0];

            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();
            foreach (ServiceMethodDefinition methodInfo in ExternalServiceReferenceService.GetWebClientDefinition(reference.Id).Methods)
            {
                // Id layout is ClientClassName|MethodName, then |OperationName when one is set,
                // then |async for async factories, e.g. Client|Get|GetOp|async.
                string id = reference.ClientClassName + "|" + methodInfo.MethodName;  // The generated step id has different structure in case of internal web services
                if (!string.IsNullOrEmpty(methodInfo.OperationName))
                {
                    id = id + "|" + methodInfo.OperationName;
                }
                if(MakeAsyncStep)
                {
                    id = id + "|async";
                }
                // The operation name, when present, is shown instead of the method name.
                string label = string.IsNullOrEmpty(methodInfo.OperationName) ? methodInfo.MethodName : methodInfo.OperationName;
                if (MakeAsyncStep)
                {
                    label = string.Format("Start {0}", label);
                }
                result.Add(new FlowStepToolboxInformation(label, nodes, id));
            }

            return result.ToArray();
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (nodes == null || nodes.Length != 3 || nodes[1] != ROOT || String.IsNullOrEmpty(nodes[2])) return null;
            if (String.IsNullOrEmpty(stepId)) return null;

            AbstractUserContext context = UserContextHolder.GetCurrent();
            ExternalWebServiceReference reference = ExternalServiceReferenceService.Instance.GetWebServiceReferenceByName(context, nodes[2]);
            if (reference == null) return null;

            // splited[0] is not read. The client class, URL, session sharing and credentials all
            // come from the reference looked up by nodes[2].
            String[] splited = stepId.Split('|');

            if (MakeAsyncStep)
            {
                // Async ids need at least three parts ending in async. Client|Get|async has no
                // operation, and Client|Get|GetOp|async passes GetOp as splited[2].
                if (splited.Length < 3 || splited[splited.Length - 1] != "async") return null; // we use fact that the step label doesnt contain '|' symbols
                if (splited.Length == 3)
                {
                    return new InvokeExternalWebServiceMethodAsyncStep(reference.ClientClassName, splited[1], null, reference.Url, reference.ShareSession, reference.DefaultCredentials); // null indicates the default (first) operation
                }

                return new InvokeExternalWebServiceMethodAsyncStep(reference.ClientClassName, splited[1], splited[2], reference.Url, reference.ShareSession, reference.DefaultCredentials);
            }
            else
            {
                // Plain ids need at least two parts and must not end in async. Client|Get has no
                // operation, and Client|Get|GetOp passes GetOp.
                if (splited.Length < 2 || splited[splited.Length - 1] == "async") return null;  // we use fact that the step label doesnt contain '|' symbols
                if (splited.Length == 2)
                {
                    return new InvokeExternalWebServiceMethodStep(reference.ClientClassName, splited[1], null, reference.Url, reference.ShareSession, reference.DefaultCredentials); // null indicates the default (first) operation
                }

                return new InvokeExternalWebServiceMethodStep(reference.ClientClassName, splited[1], splited[2], reference.Url, reference.ShareSession, reference.DefaultCredentials);
            }
        }

        /// <summary>
        /// Search and favorites are not offered for web service steps.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
    }

}

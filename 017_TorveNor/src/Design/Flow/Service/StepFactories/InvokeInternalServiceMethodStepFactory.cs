/*
 * Builds toolbox entries and steps that call methods of internal services registered in the
 * database, under the path Integration > Internal Services > service name. GetSubCategories lists
 * registration names that are set to start, whose implementation type can be loaded, and that lack
 * ExcludeFromFlowStepFactoryAttribute. GetStepsInformation reflects over the registered service
 * interface to list its methods. CreateStep splits the resulting id back into interface name,
 * method name and service name. Search and favorites return nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    internal class InvokeInternalServiceMethodStepFactory : BaseFlowEntityFactory
    {
        const String ROOT = "Internal Services";

        /// <summary>
        /// Gives access to ServiceRegistration records and is shared by the category and step
        /// listing methods.
        /// </summary>
        readonly ORM<ServiceRegistration> orm = new ORM<ServiceRegistration>();

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { "Integration" };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null) return new String[0];

            if (nodes != null)
            {
                // A one-node path must be Integration, and deeper paths must have Internal
                // Services second.
                if (nodes.Length == 1 && nodes[0] != "Integration") return new String[0];
                if (nodes.Length >= 2 && nodes[1] != ROOT) return new String[0];
            }

            // [Integration] yields [Internal Services], two nodes yield the service names, and
            // three or more nodes have no children.
            if (nodes.Length == 1) return new String[] { ROOT };
            if (nodes.Length >= 3) return new String[0];

            List<String> result = new List<String>();

            // Registrations are read oldest first by creation date, so service names appear in
            // creation order.
            foreach (ServiceRegistration serviceRegistration in this.orm.Fetch(-1, "created_on_date", ORMResultOrder.Ascending, false, false))
            {
                if (serviceRegistration.StartPolicy != StartPolicy.DoNotStart && !String.IsNullOrEmpty(serviceRegistration.ServiceImplementationName))
                {
                    Type type = TypeUtilities.FindTypeByFullName(serviceRegistration.ServiceImplementationName, false);

                    // An implementation type that cannot be found is logged and skipped, so the
                    // rest of the list is still returned.
                    if (type == null) new Log("Flow Engine").Warn("service type '{0}' was not found", serviceRegistration.ServiceImplementationName);
                    else if(type.GetCustomAttributes(typeof(ExcludeFromFlowStepFactoryAttribute), false).Length == 0)
                        if (!String.IsNullOrEmpty(serviceRegistration.ServiceName)) result.Add(serviceRegistration.ServiceName);
                }
            }

            return result.ToArray();
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null || nodes.Length != 3 || nodes[1] != ROOT || String.IsNullOrEmpty(nodes[2])) return new FlowStepToolboxInformation[0];
            String serviceName = nodes[2];

            // Looks up by exact service name. If several rows match, only the first one's
            // interface is used.
            ServiceRegistration[] registrations = orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("service_name", QueryMatchType.Equals, serviceName)
            });

            if (registrations == null || registrations.Length == 0) return new FlowStepToolboxInformation[0];

            String serviceInterfaceName = registrations[0].ServiceInterfaceName;
            if (String.IsNullOrEmpty(serviceInterfaceName)) return new FlowStepToolboxInformation[0];
            Type serviceInterface = TypeUtilities.FindTypeByFullName(serviceInterfaceName, false);
            if (serviceInterface == null) return new FlowStepToolboxInformation[0];

            List<FlowStepToolboxInformation> result = new List<FlowStepToolboxInformation>();

            // Reads the interface into method definitions, which drive the list below.
            ServiceClientDefinition clientDef = ServiceClientDefinition.ParseClientType(serviceInterface, null);

            List<string> alreadyAddedMethodNames = new List<string>();
            foreach (ServiceMethodDefinition methodDefinition in clientDef.Methods)
            {
                // Matches by name only, so for overloaded methods the first reflected overload
                // decides the abstract-parameter check.
                var interfaceMethod = serviceInterface.GetMethods().FirstOrDefault(method => method.Name == methodDefinition.MethodName);

                // Skips methods with an abstract parameter type after the first parameter. The
                // first parameter is left out of this check.
                if (interfaceMethod != null && interfaceMethod.GetParameters()
                    .Skip(1).Any(parameterInfo => parameterInfo.ParameterType.IsAbstract)) continue;

                if (alreadyAddedMethodNames.Contains(methodDefinition.MethodName)) continue;//Avoid adding duplicates for overloaded methods

                alreadyAddedMethodNames.Add(methodDefinition.MethodName);

                // Id layout is ServiceName/InterfaceFullName.Method, e.g.
                // Billing/App.IBilling.Charge.
                string id = serviceName + "/" + serviceInterfaceName + "." + methodDefinition.MethodName;
                
                result.Add(new FlowStepToolboxInformation(methodDefinition.MethodName, nodes, id));
            }
            
            return result.ToArray();
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (nodes == null || nodes.Length != 3 || nodes[1] != ROOT || String.IsNullOrEmpty(nodes[2])) return null;
            if (String.IsNullOrEmpty(stepId)) return null;

            String[] splited = stepId.Split('/');
            if (splited.Length < 2) return null;     // just to be sure

            // All slash parts except the last are rejoined, so a service name containing '/'
            // survives: "a/b/Ns.IFoo.Bar" gives service "a/b" and "Ns.IFoo.Bar".
            string serviceName = string.Join("/", splited, 0, splited.Length - 1);
            stepId = splited[splited.Length - 1];

            // The last dot separates the interface full name from the method name. A missing dot,
            // or a dot at either end, is rejected.
            int indx = stepId.LastIndexOf('.');
            if (indx == -1 || indx == 0 || indx == stepId.Length - 1) return null; // just to be sure
            string methodName = stepId.Substring(indx + 1);

            // For "Ns.IFoo.Bar" this passes interface "Ns.IFoo" and method "Bar". The nodes
            // argument is only validated and not used to build the step.
            return new InvokeInternalServiceMethodStep(stepId.Substring(0, indx), methodName, serviceName);
        }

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

/*
 * Exposes SMP task execution as registered methods. Both entry points end in
 * ExecuteTaskWithInputs, which writes the targets and inputs into an inputParameters XML string
 * and sends it to the task management SOAP service at the configured server. The call waits for
 * the asynchronous request and returns the Guid from its result. InputParameter carries each name
 * and value pair.
 */
using System;
using System.Security;
using System.Text;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using System.ServiceModel;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace Symantec.SMP {

    [AutoRegisterMethodsOnClass(true, "SMP Task Server", RegisterForAgents = true)]
    public class TaskComponents {

        /// <summary>
        /// Passes null inputs, so the XML holds only the target list, or is an empty
        /// inputParameters element when there are no targets.
        /// </summary>
        public static Guid ExecuteTaskWithoutInputs(AbstractUserContext auc, Guid taskId, string runName, Guid[] targetResources) {
            return ExecuteTaskWithInputs(auc, taskId, runName, targetResources, null);
        }

        public static Guid ExecuteTaskWithInputs(
            AbstractUserContext auc, 
            Guid taskId, 
            string runName, 
            Guid[] targetResources, 
            InputParameter[] inputParameters) {
            StringBuilder inputs = new StringBuilder();
            inputs.Append("<inputParameters>");
            // Targets go into one @AssignedResources value, joined with a comma and a space, so
            // two Guids a and b give "a, b". A null or empty array adds nothing.
            if(targetResources != null && targetResources.Length > 0) {
                inputs.Append("<parameter><name>@AssignedResources</name>");
                inputs.Append("<value>");
                inputs.Append(string.Join(", ", targetResources));
                inputs.Append("</value></parameter>");
            }
            if(inputParameters != null && inputParameters.Length > 0) {
                foreach(InputParameter inputParam in inputParameters) {
                    // Names for assigned resources or computer requirements, with or without @,
                    // are skipped, which leaves the target list above as the only
                    // @AssignedResources entry. The comparison is case-sensitive.
                    if(inputParam.Name.Equals("@AssignedResources") 
                        || inputParam.Name.Equals("AssignedResources")
                        || inputParam.Name.Equals("CompRequirements")
                        || inputParam.Name.Equals("@CompRequirements")) continue;
                    // Name and value are XML-escaped, so a value such as a<b is sent as a&lt;b.
                    inputs.Append("<parameter><name>").Append(SecurityElement.Escape(inputParam.Name)).Append("</name>");
                    inputs.Append("<value>").Append(SecurityElement.Escape(inputParam.Value)).Append("</value></parameter>");
                }
            }
            inputs.Append("</inputParameters>");
            
            var moduleSettings = ModuleSettingsAccessor<SMPSettings>.Instance;
            TaskManagementServiceSoapClient client = new TaskManagementServiceSoapClient(
                TaskManagementServiceSoapClient.EndpointConfiguration.TaskManagementServiceSoap);
            // Replaces the configured endpoint address with the service path under the server URL
            // from the SMP settings.
            client.Endpoint.Address = new EndpointAddress(
                string.Format("{0}/asdk.task/TaskManagementService.asmx", 
                            moduleSettings.GetServerUrl()));
            var output = client.ExecuteTaskAsync(taskId, runName, inputs.ToString());
            // Result blocks until the SOAP call ends, and a failed call surfaces as an exception
            // thrown from Result.
            return output.Result.ExecuteTask2Result;
        }
    }

    [DataContract]
    public class InputParameter {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

/*
 * Calls the configuration storage service's step operations over REST. Each method builds the
 * operation URL from ServiceBaseUrl and collects its arguments as named RestParameter values. It
 * then passes them to RestServiceHelper.Call and returns the reply deserialized as the method's
 * return type. No state is kept between calls beyond the base URL given at construction.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// REST client for the configuration storage service's step elements: each method posts its
    /// arguments by name to "/API/ConfigurationStorageService/JS/&lt;Operation&gt;" under
    /// ServiceBaseUrl; the service's parameters that a method does not take get their defaults.
    /// </summary>
    public class ConfigurationStorageServiceClient : BaseAuthenticatedRestServiceClient
    {
        /// <summary>
        /// Delegates to the base-URL constructor with DefaultServiceBaseUrl, so both constructors
        /// end in the same base initialization.
        /// </summary>
        public ConfigurationStorageServiceClient() : this(DefaultServiceBaseUrl)
        {
        }

        public ConfigurationStorageServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Looks for a step (a flow element) of the folder by name, and by class name unless it is
        /// null.
        /// </summary>
        public ElementRegistration FindConfigurationInFolderByNameAndClassName(AbstractUserContext userContext, string folderID, string name, string className)
        {
            string url = ServiceBaseUrl + "/API/ConfigurationStorageService/JS/FindConfigurationInFolderByNameAndClassName";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("folderID", folderID));
            parameters.Add(new RestParameter("name", name));
            parameters.Add(new RestParameter("className", className));
            // elementType is always sent as ElementType.FlowElement, so this lookup only ever
            // searches flow elements, whatever className is.
            parameters.Add(new RestParameter("elementType", ElementType.FlowElement));
            return RestServiceHelper.Call<ElementRegistration>(url, parameters.ToArray());
        }

        /// <summary>
        /// Asks the service to create a step in parentFolderID that invokes invokeMethodName on
        /// invokeClassName; the string result is returned exactly as the service sends it.
        /// </summary>
        public string CreateInvokeMethodStep(AbstractUserContext userContext, string name, string invokeClassName, string invokeMethodName, bool registerForAgentFlows, string parentFolderID)
        {
            string url = ServiceBaseUrl + "/API/ConfigurationStorageService/JS/CreateInvokeMethodStep";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("name", name));
            parameters.Add(new RestParameter("invokeClassName", invokeClassName));
            parameters.Add(new RestParameter("invokeMethodName", invokeMethodName));
            parameters.Add(new RestParameter("registerForAgentFlows", registerForAgentFlows));
            parameters.Add(new RestParameter("parentFolderID", parentFolderID));
            return RestServiceHelper.Call<string>(url, parameters.ToArray());
        }

        /// <summary>
        /// Sends a new invoke target and agent-flow flag for the step with stepElementId; no name
        /// or folder is sent, so this call never renames or moves the step.
        /// </summary>
        public string UpdateInvokeMethodStep(AbstractUserContext userContext, string stepElementId, string invokeClassName, string invokeMethodName, bool registerForAgentFlows)
        {
            string url = ServiceBaseUrl + "/API/ConfigurationStorageService/JS/UpdateInvokeMethodStep";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("stepElementId", stepElementId));
            parameters.Add(new RestParameter("invokeClassName", invokeClassName));
            parameters.Add(new RestParameter("invokeMethodName", invokeMethodName));
            parameters.Add(new RestParameter("registerForAgentFlows", registerForAgentFlows));
            return RestServiceHelper.Call<string>(url, parameters.ToArray());
        }
    }
}

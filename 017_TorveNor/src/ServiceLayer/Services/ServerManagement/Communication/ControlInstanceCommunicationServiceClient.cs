/*
 * REST implementation of the control-instance service contract. Each method builds its endpoint
 * URL by appending /API/ControlInstanceCommunicationService/JS/ and its own name to
 * ServiceBaseUrl. It collects its arguments as named RestParameter objects in signature order,
 * user context first, and sends them through RestServiceHelper. Methods that return nothing use
 * the non-generic Call; the others use Call<T> with T equal to their return type, leaving
 * conversion of the response to the helper.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Communication
{
    /// <summary>
    /// Performs no argument checks and no error handling of its own, so exceptions from
    /// RestServiceHelper reach the caller; ControlInstanceCommunicationProxy logs and rethrows
    /// them.
    /// </summary>
    public class ControlInstanceCommunicationServiceClient: BaseRestService, IControlInstanceCommunicationService
    {        
        /// <summary>
        /// The constructor only hands the base URL, which already includes the instance name, to
        /// BaseRestService.
        /// </summary>
        public ControlInstanceCommunicationServiceClient(string baseUrlWithInstanceName): base(baseUrlWithInstanceName)
        {            
        }
        /// <summary>
        /// The key strings given to each RestParameter are written out literally, so renaming a C#
        /// parameter leaves the request unchanged, while editing a key string changes what is sent.
        /// </summary>
        public void SendEvent(AbstractUserContext userContext, DataPair eventData)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/SendEvent";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("eventData", eventData));
            RestServiceHelper.Call(url, pars.ToArray());
        }
        public InstanceParameters GetInstanceParameters(AbstractUserContext userContext, string instanceName)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/GetInstanceParameters";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("instanceName", instanceName));
            return RestServiceHelper.Call<InstanceParameters>(url, pars.ToArray());
        }
        /// <summary>
        /// The status is added as the enum value itself; how it is serialised is left to
        /// RestServiceHelper.
        /// </summary>
        public void SetUserInstanceStatus(AbstractUserContext userContext, string instanceId, InstanceStatus status, string message)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/SetUserInstanceStatus";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("instanceId", instanceId));
            pars.Add(new RestParameter("status", status));
            pars.Add(new RestParameter("message", message));
            RestServiceHelper.Call(url, pars.ToArray());
        }
        public string[] GetUserInstanceModules(AbstractUserContext userContext, string instanceId)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/GetUserInstanceModules";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("instanceId", instanceId));
            return RestServiceHelper.Call<string[]>(url, pars.ToArray());
        }
        public bool CheckAccountExistsByEmail(AbstractUserContext userContext, string emailAddress)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/CheckAccountExistsByEmail";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("emailAddress", emailAddress));
            return RestServiceHelper.Call<bool>(url, pars.ToArray());
        }
        /// <summary>
        /// The raw byte array and the options object travel as two parameters of a single request,
        /// and their size is not limited here.
        /// </summary>
        public void SyncObject(AbstractUserContext userContext, byte[] data, SyncOptions options)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/SyncObject";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("data", data));
            pars.Add(new RestParameter("options", options));
            RestServiceHelper.Call(url, pars.ToArray());
        }
        public void RestartUserInstance(AbstractUserContext userContext, string instanceId)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/RestartUserInstance";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("instanceId", instanceId));
            RestServiceHelper.Call(url, pars.ToArray());
        }
        /// <summary>
        /// Sends only the user context and returns the response converted to a byte array.
        /// </summary>
        public byte[] GetCoreCIData(AbstractUserContext userContext)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/GetCoreCIData";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            return RestServiceHelper.Call<byte[]>(url, pars.ToArray());
        }
        public string[] GetAllApplications(AbstractUserContext userContext)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/GetAllApplications";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            return RestServiceHelper.Call<string[]>(url, pars.ToArray());
        }
        public string[] GetExistingApplications(AbstractUserContext userContext, string folderID)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/GetExistingApplications";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("folderID", folderID));
            return RestServiceHelper.Call<string[]>(url, pars.ToArray());
        }
        /// <summary>
        /// Sends whatever user context the caller supplies, which the proxy passes through in place
        /// of a system context; appNames is sent as given, null included, since nothing here checks
        /// it.
        /// </summary>
        public void SetContractApplications(AbstractUserContext userContext, string folderID, string[] appNames)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/SetContractApplications";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("folderID", folderID));
            pars.Add(new RestParameter("appNames", appNames));
            RestServiceHelper.Call(url, pars.ToArray());
        }
        /// <summary>
        /// Parameters follow the signature order, instanceId before moduleName, although the proxy
        /// validates them in the reverse order.
        /// </summary>
        public void AssignModuleToUserInstance(AbstractUserContext userContext, string instanceId, string moduleName)
        {
            string url = ServiceBaseUrl + "/API/ControlInstanceCommunicationService/JS/AssignModuleToUserInstance";
            List<RestParameter> pars = new List<RestParameter>();
            pars.Add(new RestParameter("userContext", userContext));
            pars.Add(new RestParameter("instanceId", instanceId));
            pars.Add(new RestParameter("moduleName", moduleName));
            RestServiceHelper.Call(url, pars.ToArray());
        }
	}
}

/*
 * Defines a WCF contract with no user context parameter. It lists and downloads install files by
 * InstallType, describes bindings and service URLs by BindingType, lists installed services,
 * returns proxy information and exposes a Warmup call.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

using TorveNor.Utilities.Extensions;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [ServiceContract]
	public interface IServiceFetcher
	{
        [OperationContract]
        FileInfoData[] GetDLLList(InstallType typeOfInstall);

        /// <summary>
        /// MethodCompressReply is placed on this operation alone; no other reply in this contract
        /// carries it.
        /// </summary>
        [OperationContract]
        [MethodCompressReply]
        FileData GetDLL(string name, InstallType typeOfInstall);
        
        [OperationContract]
        BindingDefinition GetBindingDefinition(BindingType bindingType);

        [OperationContract]
        string GetServiceUrl(string ServiceContractName, string host, BindingType bindingType);

        [OperationContract]
        InstalledService[] GetAllServices();

        [OperationContract]
        ProxyInfo GetProxyInfo(string portalUrl, BindingType bindingType);

        [OperationContract]
        void Warmup();
    }
}

/*
 * Defines a WCF contract, called with a user context, that installs a named and described FileData
 * package under an InstallType, or uninstalls one by InstallType and id.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [ServiceContract]
	public interface IServiceInstaller
	{
        [OperationContract]
        void InstallService(AbstractUserContext userContext, string name, string description, InstallType typeOfInstall, FileData installThis);

        [OperationContract]
        void UninstallService(AbstractUserContext userContext, InstallType typeOfInstall, string id);
	}
}

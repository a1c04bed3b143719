using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Modules
{
    /// <summary>
    /// Module installation service. It also carries every folder service operation.
    /// </summary>
    [ServiceContract]
    public interface IModuleInstallationService : IExtensibleFolderService<ModuleInstallation>, TorveNor.ServiceLayer.Services.Folder.IFolderService
    {
        
        /// <summary>
        /// Installs the given module.
        /// </summary>
        /// <param name="context">The user context.</param>
        /// <param name="moduleName">Name of the module.</param>
        [OperationContract]
        void InstallModule(AbstractUserContext context, String moduleName);

        /// <summary>
        /// Reverses InstallModule for the named module.
        /// </summary>
        [OperationContract]
        void UnInstallModule(AbstractUserContext context, String moduleName);

        /// <summary>
        /// Initial Create function for a module does not do an import, but creates blank entities.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="name"></param>
        /// <param name="imported"></param>
        [OperationContract]
        string CreateModule(AbstractUserContext userContext, string name, bool imported);

        /// <summary>
        /// Export calls module's private API to develop 
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="moduleFolderId"></param>
        /// <returns></returns>
        [OperationContract]
        FileData ExportModule(AbstractUserContext userContext, String moduleFolderId);

        /// <summary>
        /// Adds a module with the given name to the given folder.
        /// </summary>
        [OperationContract]
        void AddModule(AbstractUserContext userContext, String folderId, string name);

        /// <summary>
        /// Lists the installed features.
        /// </summary>
        [OperationContract]
        ModuleInfo[] GetFeaturesList(AbstractUserContext userContext);
    }
}

using System.IO;

namespace TorveNor.ServiceLayer.Services.Module
{
    /// <summary>
    /// Resolves module files on disk.
    /// </summary>
    public interface IModulePathHandler
    {

        /// <summary>
        /// Gets the zip file belonging to the module based on the module name given.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="throwErrorIfNotFound">The throw error if not found.</param>
        /// <returns></returns>
        FileInfo GetZipFile(string moduleName, bool throwErrorIfNotFound);


        /// <summary>
        /// Gets the deploy path for the specified module name.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="throwErrorIfNotFound">The throw error if not found.</param>
        /// <returns></returns>
        string GetDeployPath(string moduleName, bool throwErrorIfNotFound);
        /// <summary>
        /// Root deploy path shared by all modules.
        /// </summary>
        string GetBaseDeployPath(bool throwErrorIfNotFound);

    } //interface IModulePathHandler
}

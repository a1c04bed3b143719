/*
 * Computes module package locations under BaseDirectoryConstant.BaseDirectory/Modules: the zip is
 * <module>.zip, and the deploy folder <module> sits beside it. The public static methods forward
 * to the replaceable Handler, whose default is a private ModulePath instance that implements
 * IModulePathHandler explicitly. Assigning another handler redirects every static lookup, and a
 * null handler makes each of them return null.
 */
using System.IO;

namespace TorveNor.ServiceLayer.Services.Module
{
    public sealed class ModulePath : IModulePathHandler
    {
        public static IModulePathHandler Handler = new ModulePath();

        private ModulePath()
        {
        }

        FileInfo IModulePathHandler.GetZipFile(string moduleName, bool throwErrorIfNotFound)
        {
            // With throwErrorIfNotFound true, a missing Modules folder throws here before the zip
            // itself is checked.
            FileInfo zipFileInfo = new FileInfo(Path.Combine(GetBaseDeployPath(throwErrorIfNotFound), moduleName + ".zip"));

            if (throwErrorIfNotFound && !zipFileInfo.Exists)
            {
                throw new LoggedException("Module '" + moduleName + "' package (zip) file does not exists at '" + zipFileInfo.FullName + "'.");
            }

            return zipFileInfo;
        }

        public static FileInfo GetZipFile(string moduleName, bool throwErrorIfNotFound = false)
        {
            return Handler?.GetZipFile(moduleName, throwErrorIfNotFound);
        }

        /// <summary>
        /// Example for a module Foo with no zip: with testFileExists false the path is returned
        /// anyway, with default arguments an empty string is returned, and with
        /// throwErrorIfNotFound true the call throws already inside GetZipFile.
        /// </summary>
        public static string GetZipFilePath(string moduleName, bool throwErrorIfNotFound = false,
            bool testFileExists = true)
        {
            var zipFile = GetZipFile(moduleName, throwErrorIfNotFound);

            if (zipFile != null && !testFileExists) {
                return zipFile.FullName;
            }
            
            if (zipFile != null && zipFile.Exists) { 
                return zipFile.FullName;
            }

            if (throwErrorIfNotFound) {
                throw new LoggedException("Module '" + moduleName + "' package (zip) file could not be found.");
            }

            return string.Empty;
        }

        string IModulePathHandler.GetDeployPath(string moduleName, bool throwErrorIfNotFound)
        {
            string deployPath = Path.Combine(GetBaseDeployPath(throwErrorIfNotFound), moduleName);

            // Only existence is tested here, and the deploy path is still returned when the flag
            // is false and the folder is missing.
            if (throwErrorIfNotFound && !Directory.Exists(deployPath))
            {
                throw new LoggedException("Module " + moduleName + "'s deploy path not found!");
            }

            return deployPath;
        }
         
        public static string GetDeployPath(string moduleName, bool throwErrorIfNotFound = false)
        {
            return Handler?.GetDeployPath(moduleName, throwErrorIfNotFound);
        }

        string IModulePathHandler.GetBaseDeployPath(bool throwErrorIfNotFound)
        {
            string deployPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "./Modules");

            if (throwErrorIfNotFound && !Directory.Exists(deployPath))
            {
                throw new LoggedException("Modules cache directory does not exist.");
            }

            return deployPath;
        }

        public static string GetBaseDeployPath(bool throwErrorIfNotFound = false)
        {
            return Handler?.GetBaseDeployPath(throwErrorIfNotFound);
        }
    }
}

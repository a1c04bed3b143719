using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using System;
using RenroNix.Instances;
using System.Configuration.Install;
using TorveNor;
using System.ServiceProcess;
using System.Security.Principal;
using System.IO;
using TorveNor.Utilities.Xml;
using Microsoft.Extensions.Configuration;

namespace RalroRel.Utils
{
    internal static class EnvironmentSettings
    {
        private static string databaseConnectionString;

        private static string baseModulesSourcePath;


        private static string baseModulesTargetPath;


        private static string modulesManifestFile;

        private static string webContentRootPath;

        private static string GetEnvSetting(string setting, string defaultValue = "")
        {
            String environmentValue = Environment.GetEnvironmentVariable(setting)?.Trim('"');

            if (!string.IsNullOrEmpty(environmentValue))
            {
                return environmentValue;
            }

            return defaultValue;
        }

        public static string DatabaseConnectionString
        {
            get
            {
                return databaseConnectionString ?? (databaseConnectionString = GetEnvSetting("DECISIONS_DATABASE_CONNECTION", string.Empty));
            }
        }

        public static string BaseModulesSourcePath
        {
            get
            {
                return baseModulesSourcePath ?? (baseModulesSourcePath = GetEnvSetting("DECISIONS_MODULES_REPOSITORY", Path.Combine(BaseDirectoryConstant.BaseDirectory, "Modules")));
            }
        }

        public static string BaseModulesTargetPath
        {
            get
            {
                return baseModulesTargetPath ?? (baseModulesTargetPath = GetEnvSetting("DECISIONS_MODULES_CACHE", Path.Combine(BaseDirectoryConstant.BaseDirectory, "Modules")));
            }
        }

        public static string ModulesManifestFile
        {
            get
            {
                return modulesManifestFile ?? (modulesManifestFile = GetEnvSetting("DECISIONS_MODULES_MANIFEST", Path.Combine(ModulePath.GetDeployPath("Decisions.Local", false), "AvailableModules", "AllModules.xml")));
            }
        }

        public static string WebContentRootPath
        {
            get
            {
                return webContentRootPath ?? (webContentRootPath = GetEnvSetting("ZALVOVIA_CONTENT_PATH", "wwwroot"));
            }
        }
    }
}

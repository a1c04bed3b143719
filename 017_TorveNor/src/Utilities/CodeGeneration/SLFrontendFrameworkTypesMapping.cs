/*
 * Answers whether a type name belongs to the Silverlight frontend framework assembly. The type
 * names are parsed from that assembly once and written one per line to a types file. Later calls
 * read them back from that file into a static set. Clean drops both the set and the file, and
 * Create rebuilds them.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities.AssemblyParser;
using TorveNor.Utilities.CodeGeneration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration
{
    public static class SLFrontendFrameworkTypesMapping
    {
        #region fields

        private static HashSet<string> types;

        /// <summary>
        /// Both paths start with .\ and so resolve against the process's current directory.
        /// </summary>
        private const string TYPES_FILE = @".\framework\TorveNor.SL.dll.types";
        private const string SL_FRONTEND_FRAMEWORK = @".\framework\TorveNor.SL.dll";

        #endregion

        public static bool Contains(string typesName)
        {
            return GetSLFrontendFrameworkTypes().Contains(typesName);
        }

        private static HashSet<string> GetSLFrontendFrameworkTypes()
        {
            if (!File.Exists(TYPES_FILE))
                CreateIfNotExists();

            // When CreateIfNotExists has just built the file, it has also filled the set, so this
            // read is skipped.
            if (types == null)
                types = new HashSet<string>(File.ReadAllLines(TYPES_FILE));

            return types;
        }

        public static void CreateIfNotExists()
        {
            if (!File.Exists(TYPES_FILE))
            {
                FileInfo sl_frontend_framework = new FileInfo(SL_FRONTEND_FRAMEWORK);
                if (!sl_frontend_framework.Exists)
                    throw new Exception(string.Format("sl frontend framework assembly does not exist '{0}'", sl_frontend_framework.FullName));

                var silverlightSDKAssembliesLocation = Settings.GetSettings().SilverlightSDKAssembliesLocation;
                DirectoryInfo silverlightLibs = new DirectoryInfo(silverlightSDKAssembliesLocation);
                if (!silverlightLibs.Exists)
                    throw new Exception(string.Format("silverlight libs directory doesn't exists '{0}'", silverlightLibs.FullName));

                // Parsing needs the Silverlight SDK assemblies directory from settings. A missing
                // assembly or a missing directory throws before any file is written.
                types = new HashSet<string>( AssemblyTypesParser.ParseSLAssemblyFile(sl_frontend_framework.FullName, silverlightLibs.FullName) );

                File.WriteAllLines(TYPES_FILE, types.ToArray());
            }
        }

        public static void Clean()
        {
            types = null;
            FileUtilities.DeleteIfFileExists(TYPES_FILE);
        }

        public static void Create()
        {
            Clean();
            CreateIfNotExists();
        }
    }
}

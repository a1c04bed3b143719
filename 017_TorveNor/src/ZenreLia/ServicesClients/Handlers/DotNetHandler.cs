/*
 * Supplies the .NET variant of client generation: a generator bound to the configured client code
 * directory, the output path of ServicesClients.Net.dll, and known type names read from the single
 * configured framework DLL. GetKnownTypes parses each referenced assembly file and merges the
 * names into one distinct set; PostProcess does nothing for this target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.AssemblyParser;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients.Handlers
{
    internal class DotNetHandler : IServicesClientsHandler
    {
        private static Log log = new Log("Server");
        
        public AbstractServiceClientGenerator CreateGenerator()
        {
            // No extra known types are passed here; the generator's own constructor adds the
            // mscorlib names.
            return new DotNetServiceClientGenerator(Settings.InstanceSettings.ServiceClientCode, new string[0], GetReferencedAssemblies());
        }

        public DirectoryInfo CodeDirectory
        {
            get
            {
                return new DirectoryInfo(Settings.InstanceSettings.ServiceClientCode);
            }
        }

        public string OutputAssemblyPath
        {
            get 
            {
                // The same file name that ServiceClientHelper.NeedsUpdate checks for.
                return Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.Net.dll");
            }
        }

        public void PostProcess()
        {
        }

        public string[] GetKnownTypes()
        {
            HashSet<string> result = new HashSet<string>();
            foreach (string assemblyPath in GetReferencedAssemblies())
            {
                string[] types = null;
                try
                {
                    types = AssemblyTypesParser.ParseDotNetAssemblyFile(assemblyPath);
                }
                catch (Exception ex)
                {
                    // A parse failure aborts the whole call with an error naming the assembly
                    // path; a null result from a successful parse is simply skipped.
                    throw new LoggedException("error parsing assembly " + assemblyPath + " for types", ex);
                }
                if (types != null)
                {
                    foreach (string type in types)
                    {
                        if (!result.Contains(type))
                        {
                            result.Add(type);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        public string[] GetReferencedAssemblies()
        {
            return new string[] { TorveNor.ServiceLayer.Settings.GetSettings().DotNetFrameworkDll };
        }
    }
}

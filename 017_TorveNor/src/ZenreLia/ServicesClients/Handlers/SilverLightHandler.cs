using System;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using ZenreLia.ServicesClients.Generators;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.AssemblyParser;
using TorveNor;

namespace ZenreLia.ServicesClients.Handlers
{
    /// <summary>
    /// Implements IServicesClientsHandler. Used for Silverlight client generation.
    /// </summary>
    class SilverLightHandler : IServicesClientsHandler
    {
        static TorveNor.Log log = new TorveNor.Log("Server");

        /// <summary>
        /// Creates a new SilverlightHandler Service Client Code Generator
        /// </summary>
        /// <returns></returns>
        public AbstractServiceClientGenerator CreateGenerator()
        {
            // The generator gets no extra source files and the same referenced assemblies that
            // GetKnownTypes parses, so both see one framework.
            return new SilverLightServiceClientGenerator(Settings.InstanceSettings.ServiceClientCodeSL, new string[0], this.GetReferencedAssemblies(), Settings.GetSettings().SilverlightSDKAssembliesLocation);
        }

        /// <summary>
        /// Gets the Directory where Code will be saved to
        /// </summary>
        public DirectoryInfo CodeDirectory
        {
            get { return new DirectoryInfo(Settings.InstanceSettings.ServiceClientCodeSL); }
        }

        /// <summary>
        /// Gets the File path of the file that stores the output assembly
        /// </summary>
        public string OutputAssemblyPath
        {
            get { return Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.SL.dll"); }
        }

        /// <summary>
        /// Currently nothing, Could post process code here
        /// </summary>
        public void PostProcess()
        { }

        /// <summary>
        /// Gets the Known Types available to the Silverlight handler by parsing the available Referenced Assemblies.
        /// </summary>
        /// <returns></returns>
        public string[] GetKnownTypes()
        {
            System.Collections.Generic.HashSet<string> types = new System.Collections.Generic.HashSet<string>();
            foreach (string file in GetReferencedAssemblies())
            {
                //parse assembly
                string[] currentTypes;
                // Any parse failure stops the whole lookup, so a partial known-type list is never
                // returned.
                try
                {
                    currentTypes = AssemblyTypesParser.ParseSLAssemblyFile(file, Settings.GetSettings().SilverlightSDKAssembliesLocation);
                }
                catch (Exception e)
                {
                    throw new LoggedException("error parsing assembly " + file + " for types", e);
                }

                // The parser may return null for an assembly with no types; such an assembly adds
                // nothing.
                if (currentTypes != null)
                {
                    foreach (string type in currentTypes)
                    {
                        if (!types.Contains(type))
                            types.Add(type);
                    }
                }
            }
            // The set keeps each type name once even when several referenced assemblies declare
            // it.
            return types.ToArray();
        }

        /// <summary>
        /// Gets the referenced assemblies required for the Silverlight Framework. The Framework is the only necessary assembly
        /// </summary>
        /// <returns></returns>
        public string[] GetReferencedAssemblies()
        {
            // Only the framework dll is referenced, so known types come from that one assembly.
            return new string[] { Settings.GetSettings().SlFrameworkDll };
        }
    }
}

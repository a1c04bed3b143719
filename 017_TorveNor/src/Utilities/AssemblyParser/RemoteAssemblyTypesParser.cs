using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Utilities.AssemblyParser
{
    /// <summary>
    /// Use this obejct over .NET remoteing to parse assemblies and retrieve
    /// all their types.
    /// </summary>
    [Serializable]
    public class RemoteAssemblyTypesParser : MarshalByRefObject
    {
        [NonSerialized]
        private static Log log = new Log("Utilities");
        [NonSerialized]
        private readonly List<Assembly> assemblies = new List<Assembly>();

        /// <summary>
        /// Load an assembly from a full path to the assembly file, make sure this method is called 
        /// before calling the Parse() method.
        /// </summary>
        /// <param name="assemblyPath"> Full path to the assembly file.  </param>
        public void LoadAssembly(string assemblyPath)
        {
            if (assemblyPath == null)
            {
                throw new ArgumentException("assemblyPath argument cannot be null", "assemblyPath");
            }

            try
            {
                // LoadFrom loads in the load-from context. Dependencies beside the file, and those
                // found by the resolve handler, are what let the types be listed.
                Assembly assembly = Assembly.LoadFrom(assemblyPath);
                if (assembly == null)
                {
                    throw new LoggedException(string.Format("cannot load assembly '{0}'", assemblyPath));
                }

                assemblies.Add(assembly);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error loading assembly " + assemblyPath, ex);
            }
        }

        public void LoadAssembly(byte[] assemblyContent)
        {
            if (assemblyContent == null)
            {
                throw new ArgumentException("assemblyContent argument cannot be null", "assemblyContent");
            }

            try
            {
                Assembly assembly = Assembly.Load(assemblyContent);
                if (assembly == null)
                {
                    throw new LoggedException("cannot load assembly content");
                }

                assemblies.Add(assembly);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error loading assembly from bytes", ex);
            }
        }

        /// <summary>
        /// Parse assemblies that were loaded through LoadAssembly.
        /// </summary>
        /// <returns> string array with all the types found in the assemblies, empty if no
        /// assemblies were loaded. </returns>
        public string[] Parse()
        {
            try
            {
                // With no assemblies loaded, this returns an empty array rather than null.
                if (this.assemblies.Count == 0)
                {
                    return new string[0];
                }

                List<string> types = new List<string>();

                foreach (Assembly assembly in this.assemblies)
                {
                    // Type names are strings, so they can cross back to the calling domain; Type
                    // objects would not.
                    foreach (Type type in TypeUtilities.GetAllTypes(assembly, true))
                    {
                        types.Add(type.FullName);
                    }
                }

                return types.ToArray();
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error parsing assembly", ex);
            }
        }
    }
}

using System;
using System.Reflection;

namespace TorveNor.Utilities.AssemblyParser
{
    /// <summary>
    /// The public API for assembly types parser.
    /// </summary>
    public static class AssemblyTypesParser
    {
        /// <summary>
        /// Shared by all calls. The class is static, so this is created once per domain.
        /// </summary>
        private static Log log = new Log("Utilities");
        private const string PARSER_DOMAIN_NAME = "Assembly Types Parser AppDomain";

        /// <summary>
        /// Parses a .NET assembly and returns a list of fully qualified it's classes.
        /// </summary>
        /// <param name="path"> The path of the assembly to parse. </param>
        /// <returns> An array of fully qualified types names. </returns>
        public static string[] ParseDotNetAssemblyFile(string path)
        {
            return ParseAssemblies(new string[] { path }, null);
        }

        /// <summary>
        /// Parses a Silverlight assembly and returns a list of fully qualified classes inside it.
        /// </summary>
        /// <param name="path"> The path of the assembly to parse. </param>
        /// <param name="sdkAssembliesDirectory">
        /// The directory path to the silverlight SDK assemblies, null if not currently needed. </param>
        /// <returns> An array of fully qualified types names. </returns>
        public static string[] ParseSLAssemblyFile(string path, string sdkAssembliesDirectory)
        {
            return ParseAssemblies(new string[] { path }, sdkAssembliesDirectory);
        }

        /// <summary>
        /// Parses a list of .NET assembles and returns a list of fully qualified it's classes.
        /// </summary>
        /// <param name="assemblies"> A string array of assemblies to parse. </param>
        /// <returns> An array of fully qualified types names. </returns>
        public static string[] ParseDotNetAssemblies(string[] assemblies)
        {
            return ParseAssemblies(assemblies, null);
        }

        /// <summary>
        /// Parses a list of Silverlight assembies and returns a list of fully qualified classes
        /// inside it.
        /// </summary>
        /// <param name="assemblies"> An string array of assemblies to parse. </param>
        /// <param name="sdkAssembliesDirectory">
        /// The directory path to the SDK assemblies, null if not specified. </param>
        /// <returns> An array of fully qualified types names. </returns>
        public static string[] ParseSLAssemblies(string[] assemblies, string sdkAssembliesDirectory)
        {
            return ParseAssemblies(assemblies, sdkAssembliesDirectory);
        }

        /// <summary>
        /// Parse assemblies in different app domain and returns all detected types.
        /// </summary>
        /// <param name="assemblies"> The array of assemblies to parse. </param>
        /// <param name="sdkAssembliesDirectory">
        /// The SDK assemblies directory, if null is specified than the current working directory
        /// will be used. </param>
        /// <returns> The string array of all types detected. </returns>
        private static string[] ParseAssemblies(string[] assemblies, string sdkAssembliesDirectory)
        {
            // .NET has one application domain per process: the assemblies are loaded and parsed
            // in this one, with the resolver set up for the SDK directory; only type names come
            // back.
            log.Debug("SDK AssembliesDirectory: {0}", sdkAssembliesDirectory);
            new AppDomainResolverSetup().Setup(sdkAssembliesDirectory);
            try
            {
                var parser = new RemoteAssemblyTypesParser();

                // load all the assemblies explicitly:
                foreach (var assembly in assemblies)
                {
                    // Every assembly is loaded before Parse. Parse lists only the assemblies
                    // already loaded, and returns an empty array when none were.
                    parser.LoadAssembly(assembly);
                }

                // Get results
                return parser.Parse();
            }
            catch (Exception ex)
            {
                throw new LoggedException("error parsing assembly types", ex);
            }
        }
    }
}

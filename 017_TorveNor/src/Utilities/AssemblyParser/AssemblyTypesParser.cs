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
            // Loads the assemblies into a temporary domain so they can be unloaded afterwards.
            // Only type names come back across the boundary, so no Assembly object is kept in the
            // calling domain.
            log.Debug("SDK AssembliesDirectory: {0}", sdkAssembliesDirectory);
            // create new application domain:
            var appDomain = AppDomain.CreateDomain(PARSER_DOMAIN_NAME);

            // It's odd but we need to call this to overcome a certain fuse problem:
            var setupObject = (AppDomainResolverSetup)
                appDomain.CreateInstanceAndUnwrap(
                    typeof(AppDomainResolverSetup).Assembly.FullName,
                    typeof(AppDomainResolverSetup).FullName);
            // The resolve handler must be registered inside the new domain before any assembly is
            // loaded there. Otherwise references that cannot be resolved make the loads or the
            // type listing fail.
            setupObject.Setup(sdkAssembliesDirectory);

            // Records whether the body failed, so a later unload error does not hide the original
            // exception.
            bool encounteredException = false;
            try
            {
                // Create a new remote parser
                var parser = (RemoteAssemblyTypesParser)appDomain.CreateInstanceAndUnwrap(
                        typeof(RemoteAssemblyTypesParser).Assembly.FullName,
                        typeof(RemoteAssemblyTypesParser).FullName);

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
                encounteredException = true;
                throw new LoggedException("error parsing assembly types in separate appdomain", ex);
            }
            finally
            {
                // Unload runs whether the parse succeeded or failed, so the loaded files are not
                // left held in memory.
                try
                {
                    AppDomain.Unload(appDomain);
                }
                catch (Exception ex)
                {
                    // An unload failure is only rethrown when the body succeeded. After a body
                    // failure the parse exception is the one that propagates.
                    if (!encounteredException)
                    {
                        throw new LoggedException("error unloading Assembly Types Parser AppDomain", ex);
                    }
                }
            }
        }
    }
}

using System.IO;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients.Handlers
{
    /// <summary>
    /// One kind of services client (.NET, Silverlight): the generator that writes its code,
    /// where the code and the compiled assembly go, and the assemblies and known types it builds
    /// against.
    /// </summary>
    internal interface IServicesClientsHandler
    {
        AbstractServiceClientGenerator CreateGenerator();

        DirectoryInfo CodeDirectory { get; }

        string OutputAssemblyPath { get; }

        /// <summary>
        /// Work left after the assembly is built.
        /// </summary>
        void PostProcess();

        string[] GetKnownTypes();

        string[] GetReferencedAssemblies();
    }
}

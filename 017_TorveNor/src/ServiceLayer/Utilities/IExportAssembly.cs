/*
 * Returns the assembly dependencies that an exported item declares.
 */
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IExportAssembly
    {
        ExportAssemblyDependency[] GetAssemblyDependencies();
    }
}

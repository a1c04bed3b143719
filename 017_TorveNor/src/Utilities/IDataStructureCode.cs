using System.Collections.Generic;

namespace TorveNor.Utilities
{
    /// <summary>
    /// The generated files plus the names of the assemblies they reference.
    /// </summary>
    public interface IDataStructureCode
    {
        /// <summary>
        /// may not return all dependent assemblies, as some assemblies may be collected automatically
        /// </summary>
        IEnumerable<string> ReferencedAssembliesNames { get; }
        IEnumerable<CodeFile> Files { get; }
    }
}

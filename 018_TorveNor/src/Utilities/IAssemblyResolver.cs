/*
 * Supplies a sequence of assemblies through its single GetAssemblies method.
 */
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Utilities
{
    public interface IAssemblyResolver
    {
        IEnumerable<Assembly> GetAssemblies();
    }
}

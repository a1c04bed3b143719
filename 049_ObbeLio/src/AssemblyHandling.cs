/*
 * Resolves an assembly request by the simple name before the first comma. A path found in
 * AssemblyPath is loaded from that file, the name of the assembly holding RealTimeCompile.Test
 * returns that assembly, and any other name gets null.
 */
using System;
using System.Reflection;

namespace ObbeLio
{
    public static partial class AssemblyHandling
    {
        public static void AddCustomDirectory(string directoryPath)
        {
            return;
        }

        public static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string file = args.Name.Split(',')[0];
            string pathDll = null;
            if (AssemblyPath.TryGetValue(file, out pathDll))
                return Assembly.LoadFile(pathDll);
            else if (string.Equals(typeof(RealTimeCompile.Test).Assembly.GetName().Name, file, StringComparison.OrdinalIgnoreCase))
                return typeof(RealTimeCompile.Test).Assembly;
            else
                return null;
        }
    }
}

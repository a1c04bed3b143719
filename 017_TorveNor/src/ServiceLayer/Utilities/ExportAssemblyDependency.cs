/*
 * Data-contract record of one assembly an export needs, holding its simple name and, when the
 * assembly was loaded from under a modules folder, that module's name. CreateFromAssembly builds
 * it from a loaded assembly, and GetAssembly resolves it back by name among the assemblies
 * TypeUtilities reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    public class ExportAssemblyDependency
    {
        public ExportAssemblyDependency()
        {
        }

        public static ExportAssemblyDependency CreateFromAssembly(Assembly ass)
        {
            // Returns null instead of a record for the assembly that defines IStep, the one that
            // defines string, and any assembly whose name contains GeneratedCodeBuckets, so
            // callers must skip nulls.
            if (ass == typeof(IStep).Assembly || ass == typeof(string).Assembly || ass.GetName().Name.Contains("GeneratedCodeBuckets"))
                return null; // already attached by default


            ExportAssemblyDependency dep = new ExportAssemblyDependency();
            dep.AssemblyName = ass.GetName().Name;

            // The module name is the path segment right after the first "modules" segment,
            // compared case-insensitively; e.g. ...\Modules\Sales\bin\X.dll gives Sales. If
            // "modules" is the last segment, ModuleName stays null, and with no such segment it is
            // never set.
            string[] assemblyLocationPieces = ass.Location.Split(Path.DirectorySeparatorChar);
            if(assemblyLocationPieces.Any(pp => pp.Equals("modules", StringComparison.InvariantCultureIgnoreCase)))
            {
                bool nextPieceIsTheModuleName = false;
                string moduleName = null;

                foreach(string locationPiece in assemblyLocationPieces)
                {
                    if(nextPieceIsTheModuleName)
                    {
                        moduleName = locationPiece;
                        break;
                    }

                    if (String.Equals(locationPiece, "modules", StringComparison.InvariantCultureIgnoreCase))
                        nextPieceIsTheModuleName = true;
                }
                dep.ModuleName = moduleName;
            }

            return dep;
        }

        public Assembly GetAssembly()
        {
            // Matches on simple name only and takes the first hit; returns null when no loaded
            // assembly has that name.
            return TypeUtilities.GetAssemblies().FirstOrDefault(ass => ass.GetName().Name == this.AssemblyName);
        }

        [DataMember]
        public String AssemblyName { get; set; }
        [DataMember]
        public String ModuleName { get; set; }
    }
}

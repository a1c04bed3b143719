/*
 * Helpers around the generated client code directory and the decision to rebuild it. NeedsUpdate
 * compares the write time of the older of the two client DLLs against the newest change found in
 * either the database data type definitions or the contract assemblies and everything they
 * reference. It walks the reference graph with a cache. SortAssembliesByRefCount orders assemblies
 * by a transitive reference count. Code files are named "<dll file name>_<type full name>.cs":
 * MakeCodeFile builds that name, IsCodeFileName recognises it, ParseCodeFile splits it, and
 * ParseCodeDirectory groups files per DLL into GeneratedCodeInfo objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;


namespace ZenreLia.ServicesClients.Utilities
{
    public static class ServiceClientHelper
    {
        private static Log log = new Log("Server");
        /// <summary>
        /// Separator between the DLL name and the type name in code file names. Neither part may
        /// itself contain it, or the name no longer splits into exactly two parts.
        /// </summary>
        public const string DELIMITER = "_";

        /// <summary>
        /// A missing ServicesClients.Net.dll or ServicesClients.SL.dll forces an update. Otherwise
        /// the older of the two write times is the baseline, and an update is needed only when the
        /// newest source change is strictly later. Example: Net DLL written at 10:00 and SL DLL at
        /// 09:00 give a baseline of 09:00. A data type modified at 09:30 returns true; if
        /// everything is older than 09:00, the result is false.
        /// </summary>
        internal static bool NeedsUpdate(Assembly[] contractAssemblies)
        {
            string netDllPath = Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.Net.dll");
            string silverDllPath = Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.SL.dll");

            if (!File.Exists(netDllPath))
            {
                log.Debug("Services Clients dll doesn't exists, update is needed. FileName :" + netDllPath);
                return true;
            }
            if (!File.Exists(silverDllPath))
            {
                log.Debug("Services Clients dll doesn't exists, update is needed. FileName :" + silverDllPath);
                return true;
            }

            DateTime netServiceClientDllDate = new FileInfo(netDllPath).LastWriteTime;
            DateTime silverServiceClientDLLDate = new FileInfo(silverDllPath).LastWriteTime;
            
            DateTime serviceClientDLLDate = netServiceClientDllDate;
            if (silverServiceClientDLLDate < serviceClientDLLDate)
            {
                serviceClientDLLDate = silverServiceClientDLLDate;
            }

            DateTime lastDataTypeDate = GetLastDataTypeDate();
            DateTime lastServiceAssemblyDate = GetLastServiceAssemblyDate(contractAssemblies);
            
            if (lastServiceAssemblyDate > lastDataTypeDate)
            {
                lastDataTypeDate = lastServiceAssemblyDate;
                
            }


            return lastDataTypeDate > serviceClientDLLDate;
        }

        /// <summary>
        /// The input is deduplicated first, and one cache is shared across all roots, so an
        /// assembly reachable from several contracts is dated only once. An empty array yields
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime GetLastServiceAssemblyDate(Assembly[] contractAssemblies)
        {
            HashSet<Assembly> assemblies = new HashSet<Assembly>(contractAssemblies);
            DateTime lastAssemblyDate = DateTime.MinValue;
            
            Dictionary<Assembly,DateTime> cache = new Dictionary<Assembly, DateTime>();
            foreach (Assembly assembly in assemblies)
            {
                DateTime assemblyLastDate;
                if (cache.ContainsKey(assembly))
                {
                    assemblyLastDate = cache[assembly];
                }
                else
                {
                    assemblyLastDate = FindAssemblyLastDateRec(assembly,cache);
                }
                if (assemblyLastDate > lastAssemblyDate)
                {
                    lastAssemblyDate = assemblyLastDate;
                }
            }
            return lastAssemblyDate;
        }

        /// <summary>
        /// Returns the latest write time among the assembly file and everything reachable through
        /// its references. The assembly's own date is cached before recursing, so a reference cycle
        /// stops at that partial value instead of recursing forever. An assembly with an empty
        /// Location contributes DateTime.MinValue, and references that fail to load are logged and
        /// ignored.
        /// </summary>
        private static DateTime FindAssemblyLastDateRec(Assembly assembly, Dictionary<Assembly,DateTime> cache)
        {
            log.Debug("FindAssemblyLastDateRec :: '{0}'",assembly);
            if (cache.ContainsKey(assembly))
            {
                return cache[assembly];
            }
            DateTime lastAssemblyDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(assembly.Location))
            {
                lastAssemblyDate = new FileInfo(assembly.Location).LastWriteTime;
            }
            cache[assembly] = lastAssemblyDate;
            AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
            foreach (AssemblyName referencedAssembly in referencedAssemblies)
            {
                Assembly refAssembly;
                try
                {
                    refAssembly = Assembly.Load(referencedAssembly);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error loading referenced assembly :" + referencedAssembly);
                    continue;
                }
                if (refAssembly == null)
                {
                    continue;
                }
                log.Debug("looking for referenced assembly " + refAssembly);
                DateTime referenceLastDate;
                if (cache.ContainsKey(refAssembly))
                {
                    referenceLastDate = cache[refAssembly];
                }
                else
                {
                    referenceLastDate = FindAssemblyLastDateRec(refAssembly,cache);
                }
                if (referenceLastDate > lastAssemblyDate)
                {
                    lastAssemblyDate = referenceLastDate;
                }
            }
            // Overwrites the provisional cache entry with the maximum over all references.
            cache[assembly] = lastAssemblyDate;
            return lastAssemblyDate;
        }

        /// <summary>
        /// Latest ModifiedDate among entity headers whose entity_type_name is one of the three data
        /// type classes. Returns DateTime.MinValue when none exist, so with no data types only
        /// assembly dates decide NeedsUpdate.
        /// </summary>
        public static DateTime GetLastDataTypeDate()
        {
            DateTime lastChanged = DateTime.MinValue;

            ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();
            FieldInListCondition cond = new FieldInListCondition("entity_type_name");
            cond.Values.Add(typeof(DefinedDataStructure).FullName);
            cond.Values.Add(typeof(EnumDataType).FullName);
            cond.Values.Add(typeof(NativeDataType).FullName);

            foreach (EntityHeaderData headerData in orm.Fetch(new WhereCondition[] { cond }, false, false))
            {
                if (headerData.ModifiedDate > lastChanged)
                {
                    lastChanged = headerData.ModifiedDate;
                }
            }

            return lastChanged;
        }


        /// <summary>
        /// sort all the assemblies in given array from the assembly that has the least references to other dlls of other assemblies 
        /// in the array.
        /// In this way, starting to create a client and implementing all the classes in an assembly, all known types will have client implementation.
        /// </summary>
        /// <param name="assemblies"></param>
        public static void SortAssembliesByRefCount(Assembly[] assemblies)
        {
            if (assemblies == null)
            {
                throw new ArgumentNullException("assemblies");
            }
            // The set holds the distinct input assemblies; only references that point into this
            // set raise a count.
            HashSet<Assembly> assemblySet = new HashSet<Assembly>();
            foreach (Assembly assembly in assemblies)
            {
                if (!assemblySet.Contains(assembly))
                {
                    assemblySet.Add(assembly);
                }
            }
            Dictionary<Assembly, int> refCount = new Dictionary<Assembly, int>();
            foreach (Assembly assembly in assemblies)
            {
                log.Debug("calculating ref count for assembly : " + assembly);
                if (!refCount.ContainsKey(assembly))
                {
                    CalcRefCount(assembly, assemblySet, refCount);
                }
            }

            // Sorts the caller's array in place, ascending. Array.Sort is not stable, so
            // assemblies with equal counts may come out in any order.
            Array.Sort(assemblies, (x1, x2) =>
                                       {
                                           if (!refCount.ContainsKey(x1))
                                           {
                                               throw new LoggedException("ref count was not calculated for assembly " + x1);
                                           }
                                           if (!refCount.ContainsKey(x2))
                                           {
                                               throw new LoggedException("ref count was not calculated for assembly " + x2);
                                           }
                                           return refCount[x1].CompareTo(refCount[x2]);
                                       });
        }

        /// <summary>
        /// For each loaded reference, the count adds 1 if that reference is in the set, plus that
        /// reference's own count, computed recursively; references outside the set are still
        /// followed. Example: A references B and C, B references C, and all are in the set. Then
        /// C=0, B=1+0=1 and A=(1+1)+(1+0)=3, so C is counted once per path. The 0 entry added
        /// before recursing makes a cycle return 0 for an assembly still being counted.
        /// </summary>
        private static int CalcRefCount(Assembly current, HashSet<Assembly> assemblies, Dictionary<Assembly,int> refCount)
        {
            if (refCount.ContainsKey(current))
            {
                return refCount[current];
            }
            log.Debug("CalcRefCount :: " + current);
            int result = 0;

            refCount.Add(current, result);

            AssemblyName[] refAssemblies;
            refAssemblies = current.GetReferencedAssemblies();

            foreach (AssemblyName refAssemblyName in refAssemblies)
            {
                Assembly refAssembly;
                try
                {
                    refAssembly = Assembly.Load(refAssemblyName);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "error loading referenced assembly :" + refAssemblyName);
                    continue;
                }
                if (refAssembly == null)
                {
                    continue;
                }
                log.Debug("looking for referenced assembly :: " + refAssembly);
                if (assemblies.Contains(refAssembly))
                {
                    result++;
                }
                if (refCount.ContainsKey(refAssembly))
                {
                    result += refCount[refAssembly];
                }
                else
                {
                    result += CalcRefCount(refAssembly, assemblies, refCount);
                }
            }

            refCount[current] = result;
            return result;
        }


        /// <summary>
        /// Groups every well-formed code file in the top directory by DLL name and collects its
        /// type names; a missing directory throws LoggedException. A group's LastChangedOn is the
        /// write time of whichever of its files GetFiles returned first, not the newest one.
        /// </summary>
        public static GeneratedCodeInfo[] ParseCodeDirectory(string codeDirectoryPath)
        {
            if (codeDirectoryPath == null)
            {
                throw new ArgumentNullException("codeDirectoryPath");
            }
            Dictionary<string, GeneratedCodeInfo> result = new Dictionary<string, GeneratedCodeInfo>();
            DirectoryInfo codeDirectory = new DirectoryInfo(codeDirectoryPath);
            if (!codeDirectory.Exists)
            {
                throw new LoggedException("code directory " + codeDirectoryPath + " does not exist");
            }
            FileInfo[] files = codeDirectory.GetFiles();
            foreach (FileInfo file in files)
            {
                if (IsCodeFileName(file.Name))
                {
                    string dllName;
                    string typeName;
                    ParseCodeFile(file.Name, out dllName, out typeName);
                    if (!result.ContainsKey(dllName))
                    {
                        result.Add(dllName,new GeneratedCodeInfo(dllName,file.LastWriteTime));
                    }
                    result[dllName].AddType(typeName);
                }
            }

            return result.Values.ToArray();
        }


        /// <summary>
        /// Deletes each file in the top directory whose name fails IsCodeFileName; subdirectories
        /// are left alone.
        /// </summary>
        public static void RemoveNonCodeFiles(string codeDirectoryPath)
        {
            if (codeDirectoryPath == null)
            {
                throw new ArgumentNullException("codeDirectoryPath");
            }
            DirectoryInfo codeDirectory = new DirectoryInfo(codeDirectoryPath);
            if (!codeDirectory.Exists)
            {
                throw new LoggedException("code directory " + codeDirectoryPath + " does not exist");
            }
            FileInfo[] files = codeDirectory.GetFiles();
            foreach (FileInfo file in files)
            {
                if (!IsCodeFileName(file.Name))
                {
                    file.Delete();
                }
            }
        }

        public static void RemoveCodeFileByDllName(string codeDirectoryPath, string dllName)
        {
            if (codeDirectoryPath == null)
            {
                throw new ArgumentNullException("codeDirectoryPath");
            }
            if (dllName == null)
            {
                throw new ArgumentNullException("dllName");
            }

            DirectoryInfo codeDirectory = new DirectoryInfo(codeDirectoryPath);
            if (!codeDirectory.Exists)
            {
                throw new LoggedException("code directory " + codeDirectoryPath + " does not exist");
            }
            FileInfo[] files;
            // The pattern preselects "<dllName>_...cs" files. IsCodeFileName then keeps names with
            // extra underscores, such as "A.dll_X_Y.cs", from being deleted.
            files = codeDirectory.GetFiles(dllName + "_*.cs");

            foreach (FileInfo file in files)
            {
                if (IsCodeFileName(file.Name))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Example: "Contracts.dll_Shop.Order.cs" loses its extension, then splits on the
        /// underscore into dllName "Contracts.dll" and typeName "Shop.Order". Names that fail
        /// IsCodeFileName throw LoggedException.
        /// </summary>
        public static void ParseCodeFile(string fileName, out string dllName, out string typeName)
        {
            if (!IsCodeFileName(fileName))
            {
                throw new LoggedException("file name " + fileName + " is not a valid code file name");
            }
            fileName = Path.GetFileNameWithoutExtension(fileName);
            string[] result = fileName.Split(new[] { DELIMITER }, StringSplitOptions.None);

            dllName = result[0];
            typeName = result[1];
        }

        /// <summary>
        /// Checks the .cs extension case-insensitively, then requires the base name to split into
        /// exactly two non-empty parts. "Contracts.dll_Order.CS" passes, while "Order.cs" and
        /// "a_b_c.cs" do not; a null name throws.
        /// </summary>
        public static bool IsCodeFileName(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (!fileName.ToLower().EndsWith(".cs"))
            {
                return false;
            }
            fileName = Path.GetFileNameWithoutExtension(fileName);
            string[] parts = fileName.Split(new[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 2;
        }

        /// <summary>
        /// The prefix is the file name from the assembly's Location, not its display name, so an
        /// assembly loaded from some folder as Contracts.dll gives "Contracts.dll_&lt;type&gt;.cs".
        /// </summary>
        public static string MakeCodeFile(Assembly assembly, string typeName)
        {
            return Path.GetFileName(assembly.Location) + DELIMITER + typeName + ".cs";
        }
    }

    /// <summary>
    /// One DLL's generated code files: its name, a write time fixed at construction and the
    /// distinct type names. AddType throws on a duplicate name.
    /// </summary>
    public class GeneratedCodeInfo
    {
        private string dllName;
        private DateTime lastChangedOn;
        private HashSet<string> generatedTypes = new HashSet<string>();

        public string DllName
        {
            get
            {
                return dllName;
            }
        }

        public string[] GeneratedTypes
        {
            get
            {
                return generatedTypes.ToArray();
            }
        }

        public DateTime LastChangedOn
        {
            get 
            { 
                return lastChangedOn; 
            }
        }
        public void AddType(string typeName)
        {
            if (generatedTypes.Contains(typeName))
            {
                throw new LoggedException("typeName " + typeName + " already exist");
            }
            generatedTypes.Add(typeName);
        }

        public GeneratedCodeInfo(string dllName, DateTime lastChangedOn)
        {
            this.dllName = dllName;
            this.lastChangedOn = lastChangedOn;
        }
    }
}

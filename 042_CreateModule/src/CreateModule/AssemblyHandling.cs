using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using TorveNor;

namespace CreateModule
{
    public class AssemblyHandling
    {
        private static Log log = new Log("Server");

        /// <summary>
        /// Caches each requested full name to the Assembly found, or to a plain object when lookup
        /// failed. This means a failed name is never searched again for the life of the process.
        /// </summary>
        private static Hashtable assemblyMap = new Hashtable();
        private static string SHARED_DIRECTORY_NAME = "DECISIONS_SHARED_DIRECTORY";
        private static string sharedDirectoryBase = null;
        private static string tempDirectory = null;

        /// <summary>
        /// The temp directory that will be used when handling assembly resolutions.
        /// </summary>
        public static string TempDirectory
        {
            get
            {
                // Created lazily, so DoCleanup creates and then deletes a fresh temp directory if
                // nothing else used it first.
                if (tempDirectory == null)
                    tempDirectory = FileUtilities.CreateTempDirectory().FullName;

                return tempDirectory;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                tempDirectory = value;
            }
        }

        public static string SharedDirectoryBase
        {
            get { return sharedDirectoryBase; }
            set { sharedDirectoryBase = value; }
        }

        static readonly List<string> customDirectories = new List<string>();

        /// <summary>
        /// Adds a custom directory to the list of search paths used to load assemblies via
        /// names.
        /// </summary>
        /// <param name="directoryPath"></param>
        public static void AddCustomDirectory(string directoryPath)
        {
            // Duplicates are dropped using an ordinal, case-sensitive comparison, and insertion
            // order is kept because TryLoad searches in this order.
            if (!customDirectories.Contains(directoryPath))
                customDirectories.Add(directoryPath);
        }

        public static void DoCleanup()
        {
            FileUtilities.DirectoryDelete(AssemblyHandling.TempDirectory, true);
        }

        public static void MoveFile(string fileName)
        {
            if (!Directory.Exists(AssemblyHandling.TempDirectory))
                Directory.CreateDirectory(TempDirectory);

            MoveFile(fileName, TempDirectory);
        }

        /// <summary>
        /// The file is deleted when possible. When it is locked, it is moved aside under a unique
        /// name such as "a.&lt;guid&gt;..dll"; the extension already holds the dot, so the name
        /// gets a double dot.
        /// </summary>
        public static void MoveFile(string fileName, string tmpDir)
        {
            if ( File.Exists(fileName) )
            {
                try { File.Delete(fileName); }
                catch // error deleting the file. just move it and create a copy
                {
                    string name = Path.GetFileNameWithoutExtension(fileName);
                    string ext  = Path.GetExtension(fileName);

                    var destination = Path.Combine(tmpDir, name + "." + Guid.NewGuid().ToString() + "." + ext);
                    File.Move(fileName, destination);
                }
            }
        }

        public static Assembly AssembyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyName;

            // A cached non-Assembly marker means an earlier lookup failed, so null is returned at
            // once.
            if (assemblyMap.ContainsKey(args.Name))
            {
                object value = assemblyMap[args.Name];

                if (value is Assembly)
                {
                    return (Assembly)value;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                //The complete assembly name may not be loaded in the current appdomain, so just check the name part of the fully qualified name
                assemblyName = args.Name.Split(',')[0];

                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var loadedAssembly = assembly.FullName.Split(',')[0];
                    if (loadedAssembly.Equals(assemblyName))
                    {
                        assemblyMap[args.Name] = assembly;
                        return assembly;
                    }
                }

                Assembly assembyToLoad = TryLoad(assemblyName);

                if (assembyToLoad != null)
                    assemblyMap[args.Name] = assembyToLoad;
                else
                {
                    assemblyMap[args.Name]=new Object();
                }

                // attempt to load the assembly
                return assembyToLoad;
            }
        }

        /// <summary>
        /// Search order: already loaded (case-insensitive), then skip if the file sits in the app
        /// base directory, then the shared directory and its lib subfolder, then the custom
        /// directories in the order they were added. Returns null if none match.
        /// </summary>
        public static Assembly TryLoad(string assembyName)
        {
            if (assembyName.EndsWith(".dll"))
            {
                // "Foo.dll" becomes "Foo", so both plain names and file names can be passed.
                assembyName = assembyName.Substring(0, assembyName.Length - 4);
            }

            //Try to load it in the current domain - resolving does not get called for loading system assemblies
            
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var loadedAssembly = assembly.FullName.Split(',')[0];
                    if (loadedAssembly.ToLower().Equals(assembyName.ToLower()))
                        return assembly;
                }

            string assemblyDllName = assembyName.ToLower().EndsWith(".dll") ? assembyName : assembyName + ".dll";

            // attemp to find the assembly in the current directory
            Assembly resultingAssembly = null;

            if (AppDomain.CurrentDomain.BaseDirectory == null)
                throw new Exception("application base directory is not found");

            // if the file exists in the base directory then skip otherwise, we'll run into weird bugs/issues
            // we just skip the resolution, because it's by assumption that the root assembly has already
            // been loaded.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyDllName)))
                return null;

            //if the file exists in the shared directory base then load that version of the DLL
            if (sharedDirectoryBase != null)
            {
                try
                {
                    resultingAssembly = TryFileLoad(Path.Combine(sharedDirectoryBase, assemblyDllName));

                    if (resultingAssembly != null)
                        return resultingAssembly;

                    resultingAssembly = TryFileLoad(Path.Combine(Path.Combine(sharedDirectoryBase, "lib"), assemblyDllName));

                    if (resultingAssembly != null)
                        return resultingAssembly;
                }
                catch (Exception e)
                {
                    // A file that exists but fails to load stops the search and does not fall
                    // through to the next folder.
                    throw new Exception("Error loading DLL ", e);
                }
            }

            // check custom directories. from first to last specified.
            foreach (var dir in customDirectories)
            {
                try
                {
                    resultingAssembly = TryFileLoad(Path.Combine(dir, assemblyDllName));
                    if (resultingAssembly != null)
                        return resultingAssembly;
                }
                catch (Exception e)
                {
                    throw new Exception("Error loading DLL ", e);
                }
            }

            return null;
        }

        private static Assembly TryFileLoad(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    Assembly asm;

                    // LoadFile uses the no-context load, so identity can differ from an assembly
                    // loaded with LoadFrom from the same path.
                    asm = Assembly.LoadFile(fileName);

                    return asm;
                }
            }
            catch (Exception e)
            {
                throw new Exception("error trying to load " + fileName, e);
            }

            return null;
        }
    }
}

/*
 * Resolves assemblies the runtime cannot find by itself. AssemblyResolve first checks a cache
 * keyed by the full requested name, then matches the simple name against assemblies already loaded
 * in the current domain, and otherwise calls TryLoad. TryLoad repeats that match ignoring case and
 * returns null when the file sits in the application base directory. Otherwise it probes the
 * shared directory and its lib subfolder when that directory is set, then each custom directory in
 * the order it was added, loading through TryFileLoad. The cache and the directory list are static
 * and shared by every resolve call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ObbeLio
{
    public static class AssemblyHandling
    {
        /// <summary>
        /// Maps a requested full name to its Assembly. A failed lookup stores a plain object, so
        /// the `as Assembly` cast on a later hit yields null without searching again.
        /// </summary>
        private static readonly Hashtable AssemblyMap = new Hashtable();
        //Determine which is the shared directory. 
        private static string _sharedDirectoryBase = null;

        private static readonly List<string> CustomDirectories = new List<string>();
        /// <summary>
        /// Duplicates are caught by exact string comparison only, so one folder written with
        /// different casing or a trailing separator is stored and searched twice.
        /// </summary>
        public static void AddCustomDirectory(string directoryPath)
        {
            if (!(CustomDirectories.Contains(directoryPath)))
            {
                CustomDirectories.Add(directoryPath);
            }
        }

        public static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            //caching lookup
            if (AssemblyMap.ContainsKey(args.Name))
            {
                return AssemblyMap[args.Name] as Assembly;
            }
            var assemblyName = args.Name.Split(',')[0];
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == null)
                {
                    continue;
                }
                if (assembly.FullName.Split(',')[0].Equals(assemblyName))
                {
                    AssemblyMap[args.Name] = assembly;
                    return assembly;
                }
            }
            var loaded = TryLoad(assemblyName);
            // The outcome is cached whether or not TryLoad found anything, so a failed name is
            // never probed again in this process.
            AssemblyMap[args.Name] = loaded != null ? loaded : new object();
            return loaded;
        }

        private static Assembly TryLoad(string assemblyName)
        {
            if (assemblyName.EndsWith(".dll"))
            {
                // Stripping the suffix lets "Foo.dll" and "Foo" compare equal to the loaded
                // assembly name "Foo".
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if ((assembly.FullName?.Split(',')[0].ToLower()).Equals(assemblyName.ToLower()))
                {
                    return assembly;
                }
            }
            // The suffix is re-added for file probing. "Foo" becomes "Foo.dll", while "Foo.DLL"
            // survived the case-sensitive strip above and is kept as it is.
            var normalized = assemblyName.ToLower().EndsWith(".dll") ? assemblyName : assemblyName + ".dll";
            if (AppDomain.CurrentDomain.BaseDirectory == null)
            {
                throw new Exception("application base directory is not found");
            }
            // A matching file in the base directory makes this handler return null without loading
            // it, and that null is cached by the caller.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, normalized)))
            {
                //Already exists no need to load from file.
                return null;
            }

            //Lib or Base
            if (_sharedDirectoryBase != null)
                try
                {
                    var libAsm = TryFileLoad(Path.Combine(_sharedDirectoryBase, normalized));
                    if (libAsm != null)
                    {
                        return libAsm;
                    }

                    // The flat shared directory wins over its lib subfolder when both hold the
                    // file.
                    libAsm = TryFileLoad(Path.Combine(Path.Combine(_sharedDirectoryBase, "lib"), normalized));
                    if (libAsm != null)
                    {
                        return libAsm;
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception("Error loading DLL ", exception);
                }

            //Custom
            foreach (var dirPath in CustomDirectories)
            {
                try
                {
                    var customAsm = TryFileLoad(Path.Combine(dirPath, normalized));
                    if (customAsm != null)
                    {
                        return customAsm;
                    }
                }
                catch (Exception exception)
                {
                    // Wrapping and rethrowing stops the search, so a directory whose file fails to
                    // load keeps later directories from being tried.
                    throw new Exception("Error loading DLL ", exception);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null only when no file exists at the path. A file that exists but fails to load
        /// raises an exception that names the path and wraps the original error.
        /// </summary>
        private static Assembly TryFileLoad(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    return Assembly.LoadFile(fileName);
                }
            }
            catch (Exception exception)
            {
                // ReSharper disable once PossibleIntendedRethrow
                throw new Exception("error trying to load " + fileName, exception);            }
    
            return null;
        }
    }
}

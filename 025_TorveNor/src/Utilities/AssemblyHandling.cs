/*
 * Finds assemblies for a runtime resolve request: AssembyResolve checks DataCaches.AssemblyCache,
 * then the assemblies from TypeUtilities.GetAssemblies, then TryLoad. TryLoad searches the shared
 * directory read from the registry, its lib subfolder, each directory given to AddCustomDirectory,
 * and finally the current domain. Every lookup that misses the cache stores its result under the
 * requested full name, with a placeholder object marking a failure. A separate set of helpers
 * renames files that cannot be deleted into TempDirectory, which DoCleanup removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
    public class AssemblyHandling
	{
        /// <summary>
        /// Written to only by DoCleanup(string), for its debug messages.
        /// </summary>
        static Log log = new Log("Server");

        /// <summary>
        /// TryLoad searches these in the order they were added, and AddCustomDirectory skips exact
        /// duplicates.
        /// </summary>
        readonly static List<string> customDirectories = new List<string>();

        /// <summary>
        /// Stays null until first read; the getter then creates a directory through FileUtilities
        /// and reuses that path afterwards.
        /// </summary>
        static string? _tempDirectory;
		public static string TempDirectory { 
			get {
				if (_tempDirectory == null) {
					_tempDirectory = FileUtilities.CreateTempDirectory().FullName;
				}
				return _tempDirectory;
			}
			// Rejecting null means a set value is never replaced by a newly created directory.
			set { 
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				_tempDirectory = value;

			}
		}
		/// <summary>
		/// AssemblyName accepts an assembly whose simple name matches even when the version or
		/// other parts differ. AssemblyFullName makes TryLoad accept only an exact full-name match.
		/// </summary>
		public static AssemblyMatching MatchingType = AssemblyMatching.AssemblyName;

		static string SHARED_DIRECTORY_NAME = "DECISIONS_SHARED_DIRECTORY";

		/// <summary>
		/// Set only when LoadShared finds a non-empty registry string, so while it is null each
		/// access reads the registry again.
		/// </summary>
		static string? sharedDirectoryBase = null;

        public static string SharedDirectoryBase {
			get {
				if (sharedDirectoryBase == null) LoadShared();
				// Can still be null here when the registry holds no usable value.
				return sharedDirectoryBase!;
			}
		}


		/// <summary>
		/// This unloads an assembly from the assembly cache - but doesn't do much anymore
		/// </summary>
		/// <param name="asm"></param>
		public static void UnLoadAssembly(Assembly asm)
		{
            // Keys are gathered first and removed afterwards, so the cache is not changed while
            // its Keys are enumerated.
            List<string> keys = new List<string>();

            foreach (string key in DataCaches.AssemblyCache.Keys) {
                object val = DataCaches.AssemblyCache[key]!;
                // One assembly may sit under several keys, such as full name, simple name or file
                // name, so every matching key is collected.
                if(val is Assembly && ((Assembly)val) == asm) keys.Add(key);
            }

            foreach (string key in keys) {
                DataCaches.AssemblyCache.Remove(key);
            }
		}

        public static void AddCustomDirectory(string directoryPath) {
            if(!customDirectories.Contains(directoryPath)) customDirectories.Add(directoryPath);
        }

		public static void DoCleanup()
		{   
			// Clean up if we haven't already
			FileUtilities.DirectoryDelete(AssemblyHandling.TempDirectory, true);
		}
		
		/// <summary>
		/// Moves a file out of the way into a temp directory.
		/// </summary>
		/// <param name="fileName">The file to move.</param>
		/// <remarks>This is to avoid the annoying situation when a DLL is loaded through an appdomain and nothing can be done about it other than having it unloaded.
		/// </remarks>
		public static void MoveFile(string fileName)
		{
            // The directory is recreated if it is missing, for example after DoCleanup has deleted
            // it.
            if (!Directory.Exists(TempDirectory)) Directory.CreateDirectory(TempDirectory);

            MoveFile(fileName,TempDirectory);
		}

		public static void MoveFile(string fileName, string tmpDir)
		{
            if (File.Exists(fileName))
            {
                // Deletion is tried first. If it throws, for instance because the file is in use,
                // the file is renamed into tmpDir with a GUID in its name, which frees the
                // original path. For example, "Foo.dll" becomes "Foo.<guid>..dll", because fExt
                // keeps its leading dot.
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    string fName = Path.GetFileNameWithoutExtension(fileName);
                    string fExt = Path.GetExtension(fileName);
                    string newName = Path.Combine(tmpDir, fName + "." + Guid.NewGuid().ToString() + "." + fExt);
                    File.Move(fileName, newName);
                }
            }
		}

		public static void RemoveCachedAssembly(Assembly assembly)
		{
			string name = assembly.FullName.Split(',')[0];
			string shortName = Path.GetFileName(assembly.Location);
            DataCaches.AssemblyCache.Remove(assembly.FullName);
            DataCaches.AssemblyCache.Remove(name);
            if (shortName != null) DataCaches.AssemblyCache.Remove(shortName);
         }

        /// <summary>
        /// Matches the ResolveEventHandler signature. Returning null leaves the request unresolved.
        /// </summary>
        public static Assembly? AssembyResolve(object sender, ResolveEventArgs args)
        {
            if (DataCaches.AssemblyCache.ContainsKey(args.Name)) {
                object? obj = DataCaches.AssemblyCache[args.Name]!;
                // A cached non-Assembly is the placeholder stored after a failed search, so a
                // failed name is answered with null straight away instead of being searched again.
                if (obj is Assembly) {
                    Assembly asm = (Assembly)obj;
                    return asm;
                }
                else {
                    //if they are registered with null we try again
                    return null;
                }
            }

            string name = args.Name.Split(',')[0];
            Assembly[] list = TypeUtilities.GetAssemblies();
            foreach (Assembly assembly in list)
            {
                string tname = assembly.FullName.Split(',')[0];
                if (tname.Equals(name))
                {
                    // An exact full-name match is always accepted. A simple-name-only match is
                    // accepted only under AssemblyName matching; otherwise the loop continues.
                    if (args.Name == assembly.FullName)
                    {
                        DataCaches.AssemblyCache[args.Name] = assembly;
                        return assembly;
                    }
                    else if (MatchingType == AssemblyMatching.AssemblyName)
                    {
                        // If another loaded assembly has exactly the requested full name, it is
                        // preferred. For example, a request for Foo 2.0 while only Foo 1.0 is
                        // loaded returns Foo 1.0.
                        Assembly toSend = list.FirstOrDefault(x => x.FullName == args.Name) ?? assembly;
                        DataCaches.AssemblyCache[args.Name] = toSend;
                        return toSend;
                    }
                }
            }

            ///We tried all the caches and location folders and did not find the assembly close out
            Assembly? cacheVal = TryLoad(name, MatchingType == AssemblyMatching.AssemblyFullName ? args.Name : null, list);
            // The fresh object is the failure placeholder that makes later requests for this name
            // return null at once.
            if (cacheVal != null) DataCaches.AssemblyCache[args.Name] = cacheVal;
            else DataCaches.AssemblyCache[args.Name] = new object();

            return cacheVal;
        }

        public static Assembly? TryLoad(string assembyName) {
            Assembly[] list = TypeUtilities.GetAssemblies();
            return TryLoad(assembyName, null, list);
        }

        static Assembly? TryLoad(string assembyName, string? assemblyFullName, Assembly[] assemblies)
        {
            ///Check for the assembly name on its own assuming its referenced as that name
            if (assembyName.EndsWith(".dll")) {
                // The check is case-sensitive: "Foo.dll" becomes "Foo", but "Foo.DLL" is kept and
                // then fails the lower-cased comparison below.
                assembyName = assembyName.Substring(0, assembyName.Length - 4);
            }
            foreach (Assembly assembly in assemblies) {
                string tname = assembly.FullName.Split(',')[0];
                // Simple names are compared case-insensitively, and the full name is compared only
                // when one is required.
                if (tname.ToLower().Equals(assembyName.ToLower()) && (assemblyFullName == null || assemblyFullName == assembly.FullName)) return assembly;
            }

            // Builds the file name to probe: "Foo" gives "Foo.dll", and "Foo.DLL" stays as it is.
            string aName = assembyName.ToLower().EndsWith(".dll") ? assembyName : assembyName + ".dll";
            Assembly? loadedAssembly = null;

            if(BaseDirectoryConstant.BaseDirectory == null) throw new Exception("application base directory is not found");
            // If the file sits in the application base directory, the search stops with null.
            if (File.Exists(Path.Combine(BaseDirectoryConstant.BaseDirectory,aName))) return null;

            // Does nothing once sharedDirectoryBase has been set.
            LoadShared();
            
			if(sharedDirectoryBase != null)
			{
                try
                {
                    loadedAssembly = TryFileLoad(Path.Combine(sharedDirectoryBase, aName));
                    // A loaded candidate that fails the full-name requirement is passed over, and
                    // the next location is tried.
                    if (loadedAssembly != null && (assemblyFullName == null || assemblyFullName == loadedAssembly.FullName)) return loadedAssembly;
                    loadedAssembly = TryFileLoad(Path.Combine(Path.Combine(sharedDirectoryBase, "lib"), aName));
                    if (loadedAssembly != null && (assemblyFullName == null || assemblyFullName == loadedAssembly.FullName)) return loadedAssembly;
                }
                catch (Exception e)
                {
                    throw new Exception("Error loading DLL ", e);
                }
			}
            // The first custom directory containing a suitable file wins.
            foreach (string customDir in customDirectories) {
                try
                {
                    loadedAssembly = TryFileLoad(Path.Combine(customDir, aName));
                    if (loadedAssembly != null && (assemblyFullName == null || assemblyFullName == loadedAssembly.FullName)) return loadedAssembly;
                }
                catch (Exception e)
                {
                    throw new Exception("Error loading DLL ", e);
                }
            }


            /// Final attempt, assume it's loaded into this or some other domain
            loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assM => 
                !assM.IsDynamic && !String.IsNullOrEmpty(assM.Location) && Path.GetFileName(assM.Location).Equals(aName, StringComparison.InvariantCultureIgnoreCase));
            if (loadedAssembly != null) return loadedAssembly;
           
			return null;
		}


		/// <summary>
		/// Returns null when the file does not exist. A load failure is rethrown with the file name
		/// attached, and TryLoad wraps it once more.
		/// </summary>
		private static Assembly? TryFileLoad(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
				{
                    return Assembly.LoadFile(fileName);
                }
			}
			catch (Exception e)
			{
				throw new Exception("error trying to load " + fileName, e);
			}
			return null;
		}

		private static void LoadShared()
		{
            if (sharedDirectoryBase == null)
			{
				Microsoft.Win32.RegistryKey? sharedKey = null;

				// An 8-byte pointer means a 64-bit process, which reads the Wow6432Node view of
				// the key.
				if (IntPtr.Size == 8){
					//64 bit process: read the 32 bit registry location
					sharedKey = Microsoft.Win32.Registry.LocalMachine?.OpenSubKey(@"SOFTWARE\Wow6432Node\Decisions\Shared");
				}
				else {
					sharedKey = Microsoft.Win32.Registry.LocalMachine?.OpenSubKey(@"SOFTWARE\Decisions\Shared");
				}

                if (sharedKey != null)
				{
                    // Only a non-empty string value is accepted; anything else leaves
                    // sharedDirectoryBase null.
                    object? sharedDir = sharedKey.GetValue(SHARED_DIRECTORY_NAME);
                    if (sharedDir != null)
					{
						string? testVal = sharedDir as string;
						if (testVal != null && testVal != "")
						{
							sharedDirectoryBase = testVal;
                        }
					}
				}
			}
		}

		public static void DoCleanup(string directory)
		{
            // Unlike DoCleanup(), this deletes only the top-level files and leaves subdirectories
            // and the directory itself in place.
            if(log.IsDebugEnabled) log.Debug("doing cleanup in directory " + directory);

            if (!Directory.Exists(directory)) {
                if (log.IsDebugEnabled) log.Debug("directory " + directory + " does not exist");
                return;
            }

            string[] files = Directory.GetFiles(directory);
            foreach (string file in files) {
                try {
                    // Failures are ignored file by file, so one locked file does not stop the
                    // others from being deleted.
                    File.Delete(file);
                }catch { }
            }
        }
    }	
}

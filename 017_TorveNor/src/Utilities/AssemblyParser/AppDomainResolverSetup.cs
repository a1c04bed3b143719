/*
 * Answers assembly requests the application domain cannot satisfy on its own. Setup stores a
 * directory in shared static state and subscribes AssembyResolve to AppDomain.AssemblyResolve.
 * Each request is answered first from a static cache keyed by the requested full name. Otherwise
 * the assembly is sought among those already loaded, or loaded from the directory when one was
 * given, and the outcome is cached whether or not it was found.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace TorveNor.Utilities.AssemblyParser
{
    /// <summary>
    /// Used to overcome a certain SL fuse problem
    /// </summary>
    [Serializable]
    class AppDomainResolverSetup : MarshalByRefObject
    {
        static string silverLightSDKDirectory;

        // Use c# hash table to avoid SAFEARRAY problem
        private static Hashtable assemblyMap = new Hashtable();

        /// <summary>
        /// set the directory path to assemblies required for parsing specific assemblies.
        /// If for general purpose assemblies then pass null.
        /// </summary>
        /// <param name="sdkDirectory"> SDK directory path to assemblies. </param>
        public void Setup(string sdkDirectory)
        {
            silverLightSDKDirectory = sdkDirectory;
            // The directory is static, so the latest Setup call decides it for every subscription;
            // each call also adds one more handler.
            AppDomain.CurrentDomain.AssemblyResolve += AssembyResolve;
        }

        public static Assembly AssembyResolve(object sender, ResolveEventArgs args)
        {
            string shortName;

            if (assemblyMap.ContainsKey(args.Name))
            {
                var assembly = assemblyMap[args.Name];

                if (assembly is Assembly)
                {
                    return (Assembly)assembly;
                }

                return null;
            }

            // The short name is the part before the first comma plus ".dll", e.g. "Foo.Core,
            // Culture=neutral" gives "Foo.Core.dll".
            shortName = args.Name.Split(',')[0] + ".dll";

            Assembly asm;

            if (silverLightSDKDirectory == null)
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.FullName.Split(',')[0].Equals(shortName))
                    {
                        assemblyMap[args.Name] = a;
                        return a;
                    }
                }

                asm = TryLoad(shortName);
            }
            else
            {
                asm = TryLoadFromSLLibsDirectory(shortName);
            }

            if (asm != null)
            {
                assemblyMap[args.Name] = asm;
            }
            else
            {
                // A plain object marks a failed lookup, so later requests for the same name return
                // null at once instead of searching again.
                assemblyMap[args.Name] = new object();
            }

            return asm;
        }

        public static Assembly TryLoad(string shortName)
        {
            var noneDllShortName = shortName;
            if (noneDllShortName.EndsWith(".dll"))
            {
                noneDllShortName = noneDllShortName.Substring(
                    0, noneDllShortName.Length - 4);
            }

            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Simple names are compared case-insensitively after the ".dll" suffix is removed,
                // so "foo.core.dll" matches a loaded "Foo.Core".
                if (a.FullName.Split(',')[0].ToLower().Equals(
                    noneDllShortName.ToLower()))
                {
                    return a;
                }
            }

            return null;
        }

        public static Assembly TryLoadFromSLLibsDirectory(string shortName)
        {
            string fullFileName = Path.Combine(silverLightSDKDirectory, shortName);
            // Path.Combine returns its second argument when that argument is rooted, so an
            // absolute SDK directory is used as it is and a relative one is resolved under the
            // current working directory.
            fullFileName = Path.Combine(Directory.GetCurrentDirectory(), fullFileName);
            try
            {
                return Assembly.LoadFile(fullFileName);
            }
            catch (Exception ex)
            {
                new Log("Utilities").Error(ex, string.Format("Error trying to load '{0}'", fullFileName));
            }

            return null;
        }
    }
}

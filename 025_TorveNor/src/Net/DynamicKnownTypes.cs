/*
 * Resolves a target type name to a list of type names, read from a file of that name in a
 * configured directory, and turns them into Type objects. GetKnownTypesNames reads the file lines
 * and caches them. GetKnownTypes resolves each name, adds its single-dimension array type as well,
 * and caches the finished array under syncRoot. Initialize must set the directory first; it clears
 * only the name cache, so resolved Type arrays survive it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Utilities;

namespace TorveNor.Net
{
    public class DynamicKnownTypes
    {
        private Log log = new Log(typeof(DynamicKnownTypes));

        private static DynamicKnownTypes instance;

        /// <summary>
        /// A target with no file is never stored here, so each lookup for it tries to read the file
        /// again.
        /// </summary>
        private Dictionary<string, string[]> knownTypes = new Dictionary<string, string[]>();
        private Dictionary<string, Type[]> cachedTypes = new Dictionary<string, Type[]>();

        private object syncRoot = new object();
        private string directory;

        public static DynamicKnownTypes GetInstance()
        {
            if (instance == null)
                instance = new DynamicKnownTypes();

            return instance;
        }

        /// <summary>
        /// Initializes the directory and clears the cached known type files.
        /// * Must be called before any calls to GetKnownTypesNames or GetKnownTypes *
        /// * When called this does not invalidate the cache of types *
        /// </summary>
        /// <param name="dynamicKnownTypesDirectory"></param>
        public void Initialize(string dynamicKnownTypesDirectory)
        {
            if (string.IsNullOrEmpty(dynamicKnownTypesDirectory))
                throw new ArgumentException("dynamicKnownTypesDirectory cannot be null nor empty", "dynamicKnownTypesDirectory");

            directory = dynamicKnownTypesDirectory;
            knownTypes.Clear();
        }

        private void LoadKnownTypes(string targetType)
        {
            // The target name is used as the file name as is, with no extension: directory kt and
            // target A.B give kt\A.B.
            string knownTypesFile = Path.Combine(directory, targetType);

            if (!File.Exists(knownTypesFile))
            {
                log.Error(string.Format("known types file does not exists '{0}'", knownTypesFile));
                return;
            }

            knownTypes[targetType] = File.ReadAllLines(knownTypesFile);
        }

        public string[] GetKnownTypesNames(string targetType)
        {
            if (!knownTypes.ContainsKey(targetType))
            {
                log.LogDebug(null, "loading known types for '{0}'", targetType);
                LoadKnownTypes(targetType);

                if (!knownTypes.ContainsKey(targetType))
                    return new string[0];
            }

            return knownTypes[targetType];
        }

        public Type[] GetKnownTypes(string targetType)
        {
            return GetKnownTypes(targetType, true);
        }

        public Type[] GetKnownTypes(string targetType, bool ignoreNonLoadedTypes)
        {
            if (targetType == null)
                throw new ArgumentNullException("targetType");

            lock (syncRoot)
            {
                // A cached array is returned whatever ignoreNonLoadedTypes says now, and it is the
                // same array object on every call.
                if (cachedTypes.ContainsKey(targetType))
                    return cachedTypes[targetType];

                List<Type> listOfTypes = new List<Type>();

                foreach (string typeName in GetKnownTypesNames(targetType))
                {
                    Type loadedType;

                    try
                    {
                        loadedType = TypeUtilities.FindTypeByFullName(typeName, true);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(null, ex, "error trying to load type '" + typeName + "'");

                        if (!ignoreNonLoadedTypes)
                            throw new Exception("Error trying to load type '" + typeName + "', subclass of '" + targetType + "'", ex);

                        loadedType = null;
                    }

                    if (loadedType != null)
                    {
                        listOfTypes.Add(loadedType);
                        // Each resolved type adds two entries, the type and its one-dimensional
                        // array type, so two names yield four types.
                        listOfTypes.Add(Array.CreateInstance(loadedType, 0).GetType());
                    }
                    else
                    {
                        if (!ignoreNonLoadedTypes)
                        {
                            // A null result with ignoreNonLoadedTypes true is skipped without a
                            // log entry.
                            throw new Exception(string.Format("known type '{0}' was not found", typeName));
                        }
                    }
                }

                var finalArray = listOfTypes.ToArray();
                // Cached only when the loop finishes, so a throw caches nothing and the next call
                // retries; a missing file caches an empty array.
                cachedTypes[targetType] = finalArray;

                return finalArray;
            }
        }
    }
}

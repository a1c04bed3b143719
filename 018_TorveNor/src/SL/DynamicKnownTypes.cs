/*
 * Turns a target type name into the list of Type objects registered for it, reading type names one
 * per line from a stream or from local storage. GetInstance hands out a shared instance, and
 * Initialize supplies the storage used for lazy loading. GetKnownTypes checks the Type cache
 * first. On a miss it asks GetKnownTypesNames, which falls back to LoadKnownTypes and
 * UpdateKnownType. It then resolves each name and caches the result under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Utilities;
using System.IO;

namespace TorveNor.SL
{
    public class DynamicKnownTypes
    {
        private readonly Log log = new Log(typeof(DynamicKnownTypes));

        private ILocalStorage localStorage;

        public static DynamicKnownTypes GetInstance()
        {
            // Creates the instance on the first call and returns that same one afterwards.
            if (instance == null)
                instance = new DynamicKnownTypes();
            return instance;
        }

        /// <summary>
        /// Until this is called localStorage stays null, so LoadKnownTypes finds nothing and only
        /// names passed to UpdateKnownType are known.
        /// </summary>
        public void Initialize(ILocalStorage localStorage)
        {
            this.localStorage = localStorage;
        }

        private readonly Dictionary<string, string[]> knownTypes = new Dictionary<string, string[]>();

        private readonly Dictionary<string, Type[]> cachedTypes = new Dictionary<string, Type[]>();

        private readonly object syncRoot = new object();

        private void LoadKnownTypes(string targetType)
        {
            if (localStorage != null)
            {
                using (var memStream = new MemoryStream())
                {
                    bool successLoad = localStorage.Load(targetType, memStream);
                    if (successLoad)
                    {
                        UpdateKnownType(targetType, memStream);
                    }
                }
            }
        }

        public void UpdateKnownType(string targetType, Stream stream)
        {
            List<string> types = new List<string>();

            // Disposing the reader also disposes the caller's stream. Every line, empty ones
            // included, becomes one type name.
            using (StreamReader reader = new StreamReader(stream))
            {
                // read all lines
                while (!reader.EndOfStream)
                {
                    types.Add(reader.ReadLine());
                }
            }

            // An empty stream leaves any earlier entry for targetType unchanged.
            if (types.Count > 0)
            {
                knownTypes[targetType] = types.ToArray();
            }
        }


        public string[] GetKnownTypesNames(string targetType)
        {
            // A missing key is not stored as empty, so storage is asked again on every later call
            // for it.
            if (!knownTypes.ContainsKey(targetType))
            {
                // try to load from local storage
                LoadKnownTypes(targetType);

                // still not found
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
            lock (this.syncRoot)
            {
                // A cached list is returned as is, even if UpdateKnownType has since changed the
                // names.
                if (this.cachedTypes.ContainsKey(targetType))
                    return this.cachedTypes[targetType];
                List<Type> types = new List<Type>();
                foreach (string typeString in this.GetKnownTypesNames(targetType))
                {
                    Type t;
                    try
                    {
                        t = TypeUtilities.FindTypeByFullName(typeString);
                    }
                    catch (Exception exc)
                    {
                        log.LogError(null, exc, "error trying to load type '" + typeString + "'");
                        // When ignoreNonLoadedTypes is true, the failure is only logged and the
                        // name is skipped.
                        if (!ignoreNonLoadedTypes)
                            throw new Exception("Error trying to load type '" + typeString + "', subclass of '" + targetType + "'", exc);
                        t = null;
                    }

                    if (t != null)
                    {
                        types.Add(t);
                        // Each resolved type adds two entries, so names "A" and "B" give A, A[],
                        // B, B[].
                        types.Add(Array.CreateInstance(t, 0).GetType()); // Array of this type
                    }
                    else if(!ignoreNonLoadedTypes)
                        throw new Exception(String.Format("known type '{0}' was not found", typeString));
                }
                Type[] ret = types.ToArray();
                // The list is cached even when empty, so later calls for this key never retry the
                // names.
                this.cachedTypes[targetType] = ret;
                return ret;
            }
        }

        private static DynamicKnownTypes instance;
    }
}

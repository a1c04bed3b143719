/*
 * Keeps two process-wide static registries for property-grid editing. One maps ids to plain
 * objects, and the other maps ids to IContextProvider instances in a two-hour time-bound cache.
 * The Register methods build a key from DYNAMIC_CONTEXT_ID plus a caller id or a new GUID, and
 * return that key. Callers then pass the key to the value, move, validation, snapshot and
 * EditComplete methods. The Execute helpers look up the provider for those calls and throw when it
 * is absent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public class DynamicObjectContextProvider
    {
        public const string DYNAMIC_CONTEXT_ID = "DynamicContextID_";
        /// <summary>
        /// Shared by every caller in the process. Keys carry the DYNAMIC_CONTEXT_ID prefix.
        /// </summary>
        public static SyncDictionary<string, object> DynamicObjectHolderDictionary = new SyncDictionary<string, object>();
        private static TimeBoundCache<string, IContextProvider> providerHolderDictionary = new TimeBoundCache<string, IContextProvider>(TimeSpan.FromHours(2), TimeSpan.FromHours(2)); // up to 2 hours open editors
        private static readonly object dynamicObjLocker = new object();
        /// <summary>
        /// Builds the key from the prefix and either the given id or a new GUID, then replaces any
        /// object already stored under it. For example, "abc" gives "DynamicContextID_abc".
        /// </summary>
        public static string RegisterDynamicObjectContext(object obj, string editingContextId)
        {
            string contextID = string.Empty;
            if (String.IsNullOrWhiteSpace(editingContextId))
            {
                contextID = string.Format("{0}{1}", DYNAMIC_CONTEXT_ID, Guid.NewGuid().ToString());
            }
            else
            {
                contextID = string.Format("{0}{1}", DYNAMIC_CONTEXT_ID, editingContextId);
            }
            
            // The lock makes the contains check, removal and add one step among callers of this
            // method, so concurrent registrations of the same key do not interleave.
            lock (dynamicObjLocker)
            {
                if (DynamicObjectHolderDictionary.ContainsKey(contextID))
                {
                    DynamicObjectHolderDictionary.Remove(contextID);
                }
                DynamicObjectHolderDictionary.Add(contextID, obj);
            }
                
            return contextID;
        }

        /// <summary>
        /// Takes the unprefixed id and adds the prefix itself, unlike GetRegisteredObject, which
        /// expects the full key.
        /// </summary>
        public static void UnRegisterDynamicObjectContext(string editingContextId)
        {
            DynamicObjectHolderDictionary.Remove(string.Format("{0}{1}", DYNAMIC_CONTEXT_ID, editingContextId));
        }

        /// <summary>
        /// Expects the full prefixed key returned by RegisterDynamicObjectContext, and returns null
        /// when the key is unknown.
        /// </summary>
        public static object GetRegisteredObject(string dynamicEditingContextID)
        {
            if (DynamicObjectHolderDictionary.ContainsKey(dynamicEditingContextID))
            {
                return DynamicObjectHolderDictionary[dynamicEditingContextID];
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no object is registered or when path or value is blank. Only the
        /// second comma-separated segment of path names the property. For example, "x,Name" sets
        /// Name. The string value is converted with Convert.ChangeType to the property's type.
        /// </summary>
        public static void SetDynamicContextValue(string dynamicEditingContextID, string path, string value)
        {
            object registeredObject = GetRegisteredObject(dynamicEditingContextID);
            if (registeredObject != null)
            {
                if (!String.IsNullOrWhiteSpace(path) && !String.IsNullOrWhiteSpace(value))
                {
                    System.Reflection.PropertyInfo propInfo =
                        registeredObject.GetType().GetProperty(path.Split(',')[1]);
                    var convertedValue = Convert.ChangeType(value, propInfo.PropertyType);
                    propInfo.SetValue(registeredObject, convertedValue, null);
                }
            }
        }


        /// <summary>
        /// Removes by the exact key, so callers must pass the prefixed id.
        /// </summary>
        public static void UnRegisterProviderContext(string editingContextId)
        {
            providerHolderDictionary.Remove(editingContextId);
        }

        /// <summary>
        /// The key is the prefix plus the provider's ContextID, or a new GUID when ContextID is
        /// blank. The key is written back into the provider's ContextID, so the provider afterwards
        /// reports its registry key.
        /// </summary>
        public static string RegisterProviderContext(IContextProvider obj)
        {
            string contextID = $"{DYNAMIC_CONTEXT_ID}{(string.IsNullOrWhiteSpace(obj.ContextID)?Guid.NewGuid().ToString(): obj.ContextID)}";
            // A provider already stored under the key makes the call throw rather than replacing
            // it.
            if (GetRegisteredProvider(contextID) != null)
            {
                throw new InvalidOperationException("Provider already set.");
            }

            obj.ContextID = contextID;
            providerHolderDictionary[contextID] = obj;
            return contextID;
        }

        /// <summary>
        /// Accepts either form of id. An id that starts with the prefix at position 0 is looked up
        /// as given; any other id gets the prefix first, so "abc" checks "DynamicContextID_abc".
        /// Null or empty returns false.
        /// </summary>
        public static bool IsRegistered(string contextId)
        {
            if (!string.IsNullOrEmpty(contextId))
            {
                if (contextId.IndexOf(DYNAMIC_CONTEXT_ID, StringComparison.InvariantCulture) == 0)
                {
                    return GetRegisteredProvider(contextId) != null;
                }
                else
                {
                    return GetRegisteredProvider(string.Format("{0}{1}", DYNAMIC_CONTEXT_ID, contextId)) != null;
                }
            }

            return false;
        }


        /// <summary>
        /// Forwards the completion type to the provider and returns it. The provider stays
        /// registered.
        /// </summary>
        public static IContextProvider EditComplete(string editingContextId, EditCompleteType completeType)
        {
            var provider = GetRegisteredProvider(editingContextId);
            provider.EditComplete(completeType);
            return provider;
        }

        public static IContextProvider GetRegisteredProvider(string dynamicEditingContextID)
        {
            return providerHolderDictionary[dynamicEditingContextID];
        }

        public static void SetValue(string dynamicEditingContextID, string[] path, object value)
        {
            Execute(dynamicEditingContextID, (p) =>
            {
                p.SetValue(path, value);
            });
        }

        /// <summary>
        /// Returns an empty array when no provider is found. A null path asks for all issues;
        /// otherwise only the issues for that path are returned.
        /// </summary>
        public static ValidationIssue[] GetValidationIssues(string dynamicEditingContextID, string[] path = null)
        {
            var provider = GetRegisteredProvider(dynamicEditingContextID);
            if (path == null)
                return provider == null ? new ValidationIssue[0] : provider.GetInvalidReasons();
            return provider == null ? new ValidationIssue[0] : provider.GetInvalidReasons(path);
        }

        public static void RemoveValue(string editingContext, string[] path, int index)
        {
            Execute(editingContext, (p) =>
            {
                p.RemoveValue(path, index);
            });
            
        }

        /// <summary>
        /// Runs through Execute, which wraps the provider's returned index in a DataPair under
        /// "result". This method casts OutputValue back to int.
        /// </summary>
        public static int MoveValueUp(string editingContext, string[] path, int index)
        {
            return (int)Execute<int>(editingContext, "result", (p) =>
            {
                return p.MoveValueUp(path, index);
            }).OutputValue;
        }

        public static int MoveValueDown(string editingContext, string[] path, int index)
        {
            return (int)Execute<int>(editingContext, "result", (p) =>
            {
                return p.MoveValueDown(path, index);
            }).OutputValue;
        }

        /// <summary>
        /// Builds the node tree from the provider's root by passing an empty path.
        /// </summary>
        public static ContextProviderNode GetSnapshot(string editingContext)
        {
            ContextProviderNode node = Helpers.GetContextProviderNode(GetRegisteredProvider(editingContext), new string[0], null);
            return node;
        }

        /// <summary>
        /// Builds the node for the parent path, then picks the child named by the last segment. For
        /// ["a","b","c"], the node for ["a","b"] is built and its child "c" is returned. Null
        /// children count as none, and a missing child throws.
        /// </summary>
        public static ContextProviderNode GetPartialSnapshot(string editingContext, string[] path)
        {
            if (path == null || path.Length == 0)
                return GetSnapshot(editingContext);
            string[] subpath = path.Take(path.Length - 1).ToArray();
            ContextProviderNode node = Helpers.GetContextProviderNode(GetRegisteredProvider(editingContext), subpath, null);
            ContextProviderNode pathNode = (node.Children ?? new ContextProviderNode[] {}).FirstOrDefault(c => c.Node.Name == path.Last());
            if (pathNode == null)
                throw new InvalidOperationException("Node not found.");
                    
            return pathNode;
        }

        /// <summary>
        /// Shared guard for the mutating calls: a null lookup result throws before the action runs.
        /// </summary>
        static void Execute(string editingContext, Action<IContextProvider> action)
        {
            var provider = GetRegisteredProvider(editingContext);
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            action(provider);
        }

        /// <summary>
        /// Same guard as the void version. The action's result is returned as a DataPair keyed by
        /// resultKey.
        /// </summary>
        static DataPair Execute<TResult>(string editingContext, string resultKey, Func<IContextProvider, TResult> action)
        {
            var provider = GetRegisteredProvider(editingContext);
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            
            var result = action(provider);
            return new DataPair(resultKey, result);
        }
    }
}

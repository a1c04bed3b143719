using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Utilities;
using System.Security.Principal;

namespace TorveNor.Design
{
    /// <summary>
    /// Builds and caches the run-flow actions registered in the designer actions folder for a
    /// behavior type.
    /// </summary>
    internal class DesignerActionsExtensions
    {
        /// <summary>
        /// Cached per session id and behavior type for five minutes, so registrations added in that time are not seen
        /// until the entry expires or ClearCache runs.
        /// </summary>
        private static TimeBoundCache<string, BaseActionType[]> actionsCache = new TimeBoundCache<string, BaseActionType[]>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), "designerActions");

        /// <summary>
        /// The cache key is the session id together with T, so two behavior types queried with one
        /// session id each get their own cached array.
        /// </summary>
        internal static BaseActionType[] CreateRunFlowActions<T>(string sessionId) where T:BaseDesignerActionFlowBehavior
        {
            var cacheKey = sessionId + "|" + typeof(T).FullName;
            var result = actionsCache[cacheKey];
            // An empty array is cached as well, so a session that is not allowed any actions is
            // not checked again until the entry expires.
            if (result == null)
            {
                var actions = new List<BaseActionType>();
                var instance = Activator.CreateInstance<T>();
                if (instance == null)
                    throw new LoggedException("Could not create a flow behavior instance of type: " + typeof(T).FullName);
                // When the behavior disallows the session, no flows are listed, but the empty
                // result is still cached.
                if (instance.IsActionAllowed(sessionId))
                {
                    var data = instance.CreateInputData(sessionId);
                    // Only registrations whose BehaviorType is T's full name become actions.
                    var registration = ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<ElementRegistration>(ServiceLayer.Constants.DESIGNER_ACTIONS_FOLDER_ID).Where(f => f.BehaviorType == typeof(T).FullName);
                    foreach (var flow in registration ?? new ElementRegistration[0])
                    {
                        // Registrations without flow category data get a null category.
                        var categoryName = (flow.ExtensionData as FlowCategoryExtensionData)?.CategoryName;
                        actions.Add(new RunFlowWithDataAction(flow.EntityName, null, categoryName, flow.ComponentRegistrationId, data));
                    }
                }
                result = actions.ToArray();
                actionsCache[cacheKey] = result;
            }
            return result;
        }

        /// <summary>
        /// Clears the whole designer actions cache.
        /// </summary>
        internal static void ClearCache()
        {
            actionsCache.ClearCacheItem();
        }

    }
}

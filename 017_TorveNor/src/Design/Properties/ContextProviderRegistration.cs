using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// The registry of the edit contexts (context providers) open on this server. A client edits
    /// an object through the id of its context; registered factories can recreate a context that
    /// is asked for but not held here (for example one whose designer session is open).
    /// </summary>
    public static class ContextProviderRegistration
    {
        private static readonly Log log = new Log("ContextProvider");

        internal static SyncDictionary<string, ContextProviderRegistrationInfo> contexts = new SyncDictionary<string, ContextProviderRegistrationInfo>();

        private static readonly List<IContextProviderFactory> factories = new List<IContextProviderFactory>();

        /// <summary>
        /// Registers the context under its own id, or a new one when it has none; returns the id.
        /// </summary>
        public static string RegisterContext(IContextProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            string contextId = string.IsNullOrEmpty(provider.ContextID) ? Guid.NewGuid().ToString() : provider.ContextID;
            return RegisterContext(contextId, provider);
        }

        /// <summary>
        /// Registers the context under the id (replacing any context held under it) and gives the
        /// context that id.
        /// </summary>
        public static string RegisterContext(string contextId, IContextProvider provider)
        {
            if (string.IsNullOrEmpty(contextId))
                throw new ArgumentNullException("contextId");
            if (provider == null)
                throw new ArgumentNullException("provider");

            provider.ContextID = contextId;

            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            contexts[contextId] = new ContextProviderRegistrationInfo()
            {
                ContextId = contextId,
                Context = provider,
                WhenCreated = TorveNor.Utilities.DateUtilities.FastNow(),
                UserId = userContext?.GetAccount()?.AccountID,
                ClientEventSessionId = userContext?.ClientEventSessionId
            };
            return contextId;
        }

        public static void RegisterContextFactory(IContextProviderFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            lock (factories)
            {
                if (!factories.Contains(factory))
                    factories.Add(factory);
            }
        }

        public static bool IsRegistered(string contextId)
        {
            return !string.IsNullOrEmpty(contextId) && contexts.ContainsKey(contextId);
        }

        /// <summary>
        /// Removes the context; unknown ids are ignored.
        /// </summary>
        public static void UnregisterProvider(string contextId)
        {
            if (string.IsNullOrEmpty(contextId))
                return;
            ContextProviderRegistrationInfo removed;
            contexts.TryRemove(contextId, out removed);
        }

        public static IContextProvider Get(string contextId)
        {
            return Get(contextId, true, true, false);
        }

        public static IContextProvider Get(string contextId, bool throwIfNotFound)
        {
            return Get(contextId, throwIfNotFound, true, false);
        }

        public static IContextProvider Get(string contextId, bool throwIfNotFound, bool touch)
        {
            return Get(contextId, throwIfNotFound, touch, false);
        }

        /// <summary>
        /// The context registered under the id. A context not held here is asked of the
        /// registered factories unless localOnly is set. touch marks the context as edited now.
        /// </summary>
        public static IContextProvider Get(string contextId, bool throwIfNotFound, bool touch, bool localOnly)
        {
            ContextProviderRegistrationInfo info = FetchInternalContextInfo(contextId, localOnly, throwIfNotFound);
            if (info == null)
                return null;
            if (touch)
                info.LastEditDate = TorveNor.Utilities.DateUtilities.FastNow();
            return info.Context;
        }

        /// <summary>
        /// The registration record of the context, created through a factory when it is not held
        /// here and localOnly is not set.
        /// </summary>
        internal static ContextProviderRegistrationInfo FetchInternalContextInfo(string contextId, bool localOnly, bool throwIfNotFound)
        {
            if (string.IsNullOrEmpty(contextId))
            {
                if (throwIfNotFound)
                    throw new ArgumentNullException("contextId");
                return null;
            }

            ContextProviderRegistrationInfo info;
            if (contexts.TryGetValue(contextId, out info))
                return info;

            if (!localOnly)
            {
                IContextProviderFactory[] registered;
                lock (factories)
                    registered = factories.ToArray();

                foreach (IContextProviderFactory factory in registered)
                {
                    IContextProvider created;
                    if (factory.GetOrCreateContextProvider(contextId, out created) && created != null)
                    {
                        RegisterContext(contextId, created);
                        if (contexts.TryGetValue(contextId, out info))
                            return info;
                    }
                }
            }

            if (throwIfNotFound)
            {
                log.Warn("Context provider {0} is not registered", contextId);
                throw new LoggedException(string.Format("The editing context '{0}' was not found; it may have expired.", contextId));
            }
            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.AOP;
using TorveNor.Utilities.AOP;
using TypeExtensions = TorveNor.Utilities.TypeExtensions;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    public class ContextDataServiceRegistration
    {
        /// <summary>
        /// Both caches are static and shared, so every registration is visible to all callers of
        /// this class.
        /// </summary>
        private static SharedContentCache<ExpirableData> objects = new SharedContentCache<ExpirableData>("ContextDataServiceObjectsCache", true);
        private static SharedContentCache<IContextDataServiceProvider> providers = new SharedContentCache<IContextDataServiceProvider>("ContextDataServiceProvidersCache", true);

        /// <summary>
        /// Registers a context object accessible via the ResolveID in a Context Data step.
        /// </summary>
        /// <param name="id">The Unique ID to store the context data with.</param>
        /// <param name="value">Any object containing any information you want to pull into the context data step.</param>
        public static void RegisterContextData(string id, object value)
        {
            // A single object is wrapped under the key "value", so a fetch returns one pair named
            // "value".
            Dictionary<string, object> dictionaryValue = new Dictionary<string, object>();
            dictionaryValue.Add("value", value);
            // Reusing an id replaces the earlier entry, including its expiry.
            objects[id] = new ExpirableData( dictionaryValue );
        }
        /// <summary>
        /// Without a duration the entry never expires.
        /// </summary>
        public static void RegisterContextData(string id, Dictionary<string, object> value)
        {
            objects[id] = new ExpirableData(value);
        } 

        /// <summary>
        /// Registers a context object accessible via the ResolveID in a Context Data step.
        /// </summary>
        /// <param name="id">The Unique ID to store the context data with.</param>
        /// <param name="value">Any object containing any information you want to pull into the context data step.</param>
        /// <param name="availableFor">The duration that the infomation will be available for</param>
        public static void RegisterContextData(string id, object value, TimeSpan availableFor)
        {
            Dictionary<string, object> dictionaryValue = new Dictionary<string, object>();
            dictionaryValue.Add("value", value);
            objects[id] = new ExpirableData(dictionaryValue, availableFor);
        }
        public static void RegisterContextData(string id, Dictionary<string, object> value, TimeSpan availableFor)
        {
            objects[id] = new ExpirableData(value, availableFor);
        }

        /// <summary>
        /// Throws when the id is unknown or its time has passed; expired entries are not removed
        /// here and stay in the cache.
        /// </summary>
        public static Dictionary<string, object> GetData(string id)
        {
            if(!objects.ContainsKey(id) || objects[id].Expired)
                throw new LoggedException("Context Data not found");
            return objects[id].Values;
        }

        /// <summary>
        /// The provider is looked up by id, so results only reach a provider registered under that
        /// same name.
        /// </summary>
        public static void PostContextResult(AbstractUserContext user, string id, string resultName, Dictionary<string, object> data)
        {
            if (!providers.ContainsKey(id))
                throw new LoggedException("Context Provider not found");

            if (!(providers[id] is IContextDataServicesHandler))
                throw new LoggedException("Context Provider is not IContextDataServicesHandler");

            // The handler must accept this result name for this user before any data is passed to
            // it.
            if (!((IContextDataServicesHandler)providers[id]).HandlesResult(user, resultName))
                throw new LoggedException("Context Provider Handler does not handle result " + resultName);

            ((IContextDataServicesHandler)providers[id]).PostResult(user, id, resultName, data);
        }

        /// <summary>
        /// Registers a procider that context data can be loaded from. 
        /// </summary>
        /// <param name="name">Name used by the context data step.</param>
        /// <param name="provider">Object implimenting the IContextDataServiceProvider interface.</param>
        public static void RegisterDataServiceProvider(string name, IContextDataServiceProvider provider)
        {
            // A later registration with the same name replaces the earlier provider.
            providers[name] = provider;
        }

        class ExpirableData
        {
            DateTime? expirationDate;
            public bool Expired
            {
                get
                {
                    // An entry is expired only once the current time is strictly past the stored
                    // date; with no date it never expires.
                    return expirationDate.HasValue && expirationDate.HasValue && DateUtilities.Now() > expirationDate;
                }
            }
            Dictionary<string, object> values;
            public Dictionary<string, object> Values
            {
                get { return values; }
                set { values = value; }
            }

            public ExpirableData(Dictionary<string, object> values)
            {
                this.values = values;
                this.expirationDate = null;
            }

            public ExpirableData(Dictionary<string, object> values, TimeSpan availableFor)
            {
                this.values = values;
                // The expiry is fixed when the entry is created, e.g. created at 10:00 with 30
                // minutes gives 10:30.
                this.expirationDate = DateUtilities.Now().Add(availableFor);
            }
        }
    }
}

/*
 * Acts as the global context provider factory once Initialize registers it. It resolves a context
 * id by asking each IRuleContextProviderRegistrator whether it owns the id. The matching
 * registrator builds the provider and then calls SetupProvider, which registers it globally and in
 * the rule's edit session.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Service
{
    public class RuleContextProviderCreator : IContextProviderFactory, IInitializable
    {
        private List<IRuleContextProviderRegistrator> registrators = new List<IRuleContextProviderRegistrator>();

        /// <summary>
        /// Discovery is lazy. When the list is empty, every public type implementing the interface
        /// is found and instantiated with its parameterless constructor. If none exist, the list
        /// stays empty and discovery runs again on every access.
        /// </summary>
        public List<IRuleContextProviderRegistrator> Registrators
        {
            get
            {
                if (this.registrators != null && this.registrators.Count > 0)
                {
                    return this.registrators;
                }
                Type[] registratorTypes = TypeUtilities.FindAllPublicTypes(typeof(IRuleContextProviderRegistrator));
                List<IRuleContextProviderRegistrator> newRegistrators = new List<IRuleContextProviderRegistrator>();
                foreach (Type type in registratorTypes)
                {
                    newRegistrators.Add((IRuleContextProviderRegistrator)Activator.CreateInstance(type));
                }
                this.registrators = newRegistrators;
                return this.registrators;
            }
        }

        /// <summary>
        /// Returns false, with contextProvider null, for a null or empty id or when no registrator
        /// claims it. Otherwise the first registrator whose ContainsKey matches creates the
        /// provider.
        /// </summary>
        public bool GetOrCreateContextProvider(string id, out IContextProvider contextProvider)
        {
            contextProvider = null;
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            foreach (IRuleContextProviderRegistrator registrator in this.Registrators)
            {
                if (registrator.ContainsKey(id))
                {
                    contextProvider = registrator.RegisterContextProvider(id);
                    return true;
                }
            }
            return false;
        }

        public static void SetupProvider(string id, IContextProvider contextProvider, string sessionId)
        {
            ContextProviderRegistration.RegisterContext(id, contextProvider);
            RegisterContextProviderForSession(sessionId, id, contextProvider);
            // AutoReset is set only after the provider is registered in both places.
            contextProvider.AutoReset = true;
        }

        private static void RegisterContextProviderForSession(string sessionId, string id, IContextProvider provider)
        {
            // Passing false means a missing session is tolerated. In that case the provider is
            // registered only globally.
            BaseEditService<Rule, RuleStep>.FlowInfo sessionInfo = BaseEditService<Rule, RuleStep>.GetFlowInfoFromSession(sessionId, false);
            if (sessionInfo != null)
            {
                sessionInfo.Providers[id] = provider;
            }
        }

        public void Initialize()
        {
            ContextProviderRegistration.RegisterContextFactory(this);
        }
    }
}

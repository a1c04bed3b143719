/*
 * Keeps a process-wide registry of validation providers, keyed by the full name of the type they
 * validate. Registration appends to that type's array, and lookup returns the stored array as it
 * is, or null when nothing was registered for the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    public static class ValidationProviderRegistration
    {
        private static Dictionary<string, IValidationProvider[]> registeredProviderList = new Dictionary<string, IValidationProvider[]>();

        /// <summary>
        /// A null type or a null provider is ignored. Each add builds a new array instead of
        /// growing the old one, so an array already returned by GetValidationProvidersForType keeps
        /// its old length. Registering the same provider twice lists it twice.
        /// </summary>
        public static void RegisterValidationProvider(Type forType, IValidationProvider provider)
        {
            if (forType != null)
            {
                if (provider == null)
                {
                    return;
                }
                if (!registeredProviderList.ContainsKey(forType.FullName))
                {
                    registeredProviderList[forType.FullName] = new IValidationProvider[] { provider };
                }
                else
                {
                    var newValidationProviders = registeredProviderList[forType.FullName].ToList();
                    newValidationProviders.Add(provider);
                    registeredProviderList[forType.FullName] = newValidationProviders.ToArray();
                }
            }
        }

        public static IValidationProvider[] GetValidationProvidersForType(Type forType)
        {
            if (registeredProviderList.ContainsKey(forType.FullName))
                return registeredProviderList[forType.FullName];
            else
                return null;
        }

        public static void RemoveValidationProvider(Type forType, IValidationProvider provider)
        {
        }
    }
}

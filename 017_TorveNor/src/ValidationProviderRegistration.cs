/*
 * Keeps a static registry from a type's full name to the validation providers registered for it,
 * which ValidationEngine queries for each object it validates. Each registration builds a new
 * array instead of changing the stored one, so arrays already handed out stay as they were. A null
 * type or provider is ignored. Registering the same provider twice stores it twice, so it then
 * runs twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    /// <summary>
    /// Allows validation providers to register to validate other objects
    /// </summary>
    public static class ValidationProviderRegistration
    {
        /// <summary>
        /// A plain Dictionary with no locking, keyed by Type.FullName, so lookups match exact types
        /// only.
        /// </summary>
        private static Dictionary<string, IValidationProvider[]> registeredProviderList = new Dictionary<string, IValidationProvider[]>();

        /// <summary>
        /// Register a provider to validate a type
        /// </summary>
        public static void RegisterValidationProvider(Type forType, IValidationProvider provider)
        {
            if (forType == null)
                return;

            if (provider == null)
                return;

            if (!registeredProviderList.ContainsKey(forType.FullName))
            {
                registeredProviderList[forType.FullName] = new[] { provider };
                return;
            }

            var providerList = registeredProviderList[forType.FullName].ToList();
            providerList.Add(provider);
            registeredProviderList[forType.FullName] = providerList.ToArray();
        }

        /// <summary>
        /// Returns null, not an empty array, when nothing is registered for the type.
        /// </summary>
        public static IValidationProvider[] GetValidationProvidersForType(Type forType)
        {
            if (registeredProviderList.ContainsKey(forType.FullName))
                return registeredProviderList[forType.FullName];
            return null;
        }

        public static void RemoveValidationProvider(Type forType, IValidationProvider provider)
        {

        }
    }
}

/*
 * Keeps a table of validation providers per type, keyed by the type's full name; ValidationEngine
 * reads it after running attribute rules. Providers apply only to the exact type they were
 * registered for; base types and interfaces are not searched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    public static class ValidationProviderRegistration
    {



        private static Dictionary<String, IValidationProvider[]> registeredProviderList = new Dictionary< string, IValidationProvider[]>();

        public static void RegisterValidationProvider(Type forType, IValidationProvider provider)
        {

            // A null type or a null provider is ignored without error.
            if (forType == null)
            {
                return;
            }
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
                // The array is rebuilt rather than changed in place, so an array returned earlier
                // keeps its old contents. Registering the same provider twice lists it twice.
                List<IValidationProvider> temp = registeredProviderList[forType.FullName].ToList();
                temp.Add(provider);
                registeredProviderList[forType.FullName] = temp.ToArray();
            }
        }

        public static IValidationProvider[] GetValidationProvidersForType(Type forType)
        {
            if (registeredProviderList.ContainsKey(forType.FullName))
                return registeredProviderList[forType.FullName];

          

            // Null, not an empty array, means no providers, so callers must check for null.
            return null;
        }

        public static void RemoveValidationProvider(Type forType, IValidationProvider provider)
        {

        }
    }
}

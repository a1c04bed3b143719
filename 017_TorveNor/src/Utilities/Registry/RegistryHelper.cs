/*
 * Reads named string values from one fixed key under HKEY_LOCAL_MACHINE, opening the key on each
 * call and disposing of it after the read.
 */
using System;
using Microsoft.Win32;

namespace TorveNor.Utilities.Registry
{
    public static class RegistryHelper
    {
        private const string DECISIONS_REGISTRY_KEY = @"Software\Decisions\DranoFen";

        public static string GetValueFromDecisionsRegistry(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            // The key is opened read-only, since only a read is needed here.
            var registryKey = GetRegistryKeyByName(DECISIONS_REGISTRY_KEY, false);
            if (registryKey != null)
            {
                using (registryKey)
                {
                    // An absent value name makes GetValue return null, which passes through the
                    // cast, while a non-string value such as a DWORD makes the cast throw.
                    return (string)registryKey.GetValue(key);
                }
            }

            // A missing key gives an empty string, unlike a missing value, which gives null.
            return string.Empty;
        }

        #region GetRegistryKey
        private static RegistryKey GetRegistryKeyByName(string key, bool writable)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, writable);
        }
        #endregion GetRegistryKey
    }
}

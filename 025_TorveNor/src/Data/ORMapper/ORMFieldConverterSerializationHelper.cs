/*
 * Creates a field converter from its full type name using the parameterless constructor. Any
 * failure, whether lookup, construction or cast, is rethrown as one exception that names the type
 * and keeps the cause as its inner exception.
 */
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace TorveNor.Data.ORMapper
{
    internal static class ORMFieldConverterSerializationHelper
    {
        public static IORMFieldConverter CreateOverrideConverter(string overrideConverterTypeName)
        {
            try
            {
                var type = TypeUtilities.FindTypeByFullName(overrideConverterTypeName, true);
                // The type needs a parameterless constructor. A type that does not implement
                // IORMFieldConverter fails the cast here and is caught below.
                return (IORMFieldConverter)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                throw new Exception("Could not create an instance of " + overrideConverterTypeName, e);
            }
        }
    }
}

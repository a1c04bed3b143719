/*
 * Creates a field converter from a type's full name by resolving the type, constructing it and
 * casting it. Any failure is rethrown as a LoggedException that names the type.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    internal static class ORMFieldConverterSerializationHelper
    {
        public static IORMFieldConverter CreateOverrideConverter(string overrideConverterTypeName)
        {
            try
            {
                return (IORMFieldConverter)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(overrideConverterTypeName, true));
            }
            catch (Exception ex)
            {
                throw new LoggedException("Could not create an instance of " + overrideConverterTypeName, ex);
            }
        }
    }
}

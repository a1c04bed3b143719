using System;
using Newtonsoft.Json;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Shared settings for the platform's own JSON files and payloads.
    /// </summary>
    public static class JsonTypeHelper
    {
        /// <summary>
        /// A serializer that reads type names where the JSON carries them, so members declared
        /// as a base type come back as the type that was written, and writes them wherever the
        /// value is not of its declared type.
        /// </summary>
        public static JsonSerializer GetSerializer(Type type)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.TypeNameHandling = TypeNameHandling.Auto;
            serializer.TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple;
            return serializer;
        }

        /// <summary>
        /// True for the types JSON writes as a single value: strings, primitives, enums, decimals,
        /// dates, time spans, guids and their nullable forms.
        /// </summary>
        public static bool IsSimpleType(Type type)
        {
            if (type == null)
                return false;

            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying == typeof(string)
                || underlying.IsPrimitive
                || underlying.IsEnum
                || underlying == typeof(decimal)
                || underlying == typeof(DateTime)
                || underlying == typeof(DateTimeOffset)
                || underlying == typeof(TimeSpan)
                || underlying == typeof(Guid);
        }
    }
}

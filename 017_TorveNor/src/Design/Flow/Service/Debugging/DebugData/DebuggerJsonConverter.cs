/*
 * Serializes any value whose type implements IDebuggerJsonProvider by writing the object from its
 * GetJsonDebugView in its place. Reading is not supported and always throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    internal sealed class DebuggerJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDebuggerJsonProvider).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is IDebuggerJsonProvider)
            {
                serializer.Serialize(writer, ((IDebuggerJsonProvider)value).GetJsonDebugView());
            }
            else
            {
                // This fallback handles a value that does not implement the interface, which it
                // writes as the JSON string returned by ToString.
                serializer.Serialize(writer, value.ToString());
            }
        }
    }
}

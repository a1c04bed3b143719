/*
 * Writes objects to JSON by hand so that each object carries a "__type" tag built from its runtime
 * type. Arrays are walked element by element, simple values go to the serializer as they are, and
 * only properties marked DataMember are written. Reading is left to the default serializer.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using Newtonsoft.Json;
using TorveNor.Data.DataTypes;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.RESTServices.JSONConverters
{
    /// <summary>
    /// Write-only converter that tags every non-simple object with a "__type" entry of the form
    /// "Name:#Namespace", for example "ProcessorUsage:#TorveNor.Utilities.Profiler".
    /// </summary>
    public class TaldeZo : JsonConverter
    {
        /// <summary>
        /// Only types that TypeExtensions does not treat as simple are routed to this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return !TypeExtensions.IsSimpleType(objectType);  
        }

        /// <summary>
        /// Because CanRead is false, Json.NET does not call ReadJson, so the throw there only stops
        /// a direct call.
        /// </summary>
        public override bool CanRead => false;
        public override bool CanWrite => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            SerializeData(writer, value, serializer);
        }

        private void SerializeData(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, value);
                return;
            }

            var type = value.GetType();
            // Arrays are checked first, so each element gets its own tag decision; for example, an
            // object[] holding a ProcessorUsage and a string yields a tagged object and a plain
            // string.
            if (type.IsArray)
            {
                writer.WriteStartArray();
                foreach (var item in (value as Array))
                {
                    SerializeData(writer, item, serializer);
                }
                writer.WriteEndArray();
            }
            else if (JsonTypeHelper.IsSimpleType(type) || type == typeof(byte[]))
            {
                serializer.Serialize(writer, value);
            }
            else
            {
                var props = type.GetProperties();

                writer.WriteStartObject();
                writer.WritePropertyName("__type");
                // The tag is written before any property, so it is always the object's first
                // member.
                serializer.Serialize(writer, type.Name + ":#" + type.Namespace);

                foreach (PropertyInfo prop in props)
                {
                    // Inherited DataMember attributes count too, and properties without the
                    // attribute are left out.
                    object[] attrs = prop.GetCustomAttributes(typeof(DataMemberAttribute), true);
                    if (attrs != null && attrs.Length > 0)
                    {
                        writer.WritePropertyName(prop.Name);
                        serializer.Serialize(writer, prop.GetValue(value, null));
                    }
                }

                writer.WriteEndObject();
            }
        }
    }
}

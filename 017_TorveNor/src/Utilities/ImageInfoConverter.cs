using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Writes an ImageInfo as its client value, so images that live in a file reference go out
    /// without their bytes; everything else about the serializer's settings is kept.
    /// </summary>
    public class ImageInfoConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(ImageInfo).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            object clientValue = ((ImageInfo)value).ConvertToClientValue();
            JObject.FromObject(clientValue, CreateInnerSerializer(serializer)).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            ImageInfo imageInfo = existingValue as ImageInfo ?? new ImageInfo();
            CreateInnerSerializer(serializer).Populate(JObject.Load(reader).CreateReader(), imageInfo);
            return imageInfo;
        }

        /// <summary>
        /// Same settings as the outer serializer but without this converter, so the image's own
        /// properties are written and read in the ordinary way.
        /// </summary>
        private static JsonSerializer CreateInnerSerializer(JsonSerializer serializer)
        {
            return new JsonSerializer()
            {
                ContractResolver = serializer.ContractResolver,
                TypeNameHandling = serializer.TypeNameHandling,
                NullValueHandling = serializer.NullValueHandling,
                Formatting = serializer.Formatting
            };
        }
    }
}

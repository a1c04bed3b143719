/*
 * Caches XmlSerializer instances in the shared DataCaches.XmlSerializers store so each
 * configuration is built once and reused. Each overload builds a string key from the type's full
 * name plus its extra arguments, returns a cached entry when found, and otherwise constructs,
 * stores and returns a new serializer.
 */
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor
{
    public class XmlSerializerFactory
    {
        public static XmlSerializer GetSerializerForType(System.Type t)
        {
            if (DataCaches.XmlSerializers.TryGetValue(t.FullName, out var cached))
            {
                return cached as XmlSerializer;
            }

            DataCaches.XmlSerializers[t.FullName] = new XmlSerializer(t);
            return DataCaches.XmlSerializers[t.FullName] as XmlSerializer;
        }

        public static XmlSerializer GetSerializerForType(System.Type t, string ns)
        {
            // A null ns concatenates as empty, giving the same key as the single-argument
            // overload.
            var key = t.FullName + ns;
            if(DataCaches.XmlSerializers.TryGetValue(key, out var cached))
            {
                return cached as XmlSerializer;
            }

            DataCaches.XmlSerializers[key] = new XmlSerializer(t,ns);
            return DataCaches.XmlSerializers[key] as XmlSerializer;
        }

        public static XmlSerializer GetSerializerForType(System.Type t, System.Type[] extraTypes)
        {
            // Extra type names are joined without a separator. A null or empty array leaves the
            // key as just t.FullName.
            var key = t.FullName + string.Join("", extraTypes?.Select(et => et.FullName).ToArray() ?? new string[0]);
            if (DataCaches.XmlSerializers.TryGetValue(key, out var cached))
            {
                return cached as XmlSerializer;
            }

            DataCaches.XmlSerializers[key] = new XmlSerializer(t, extraTypes);
            return DataCaches.XmlSerializers[key] as XmlSerializer;
        }

        public static XmlSerializer GetSerializerForTypeWithRoot(System.Type t, System.Xml.Serialization.XmlRootAttribute root)
        {
            // Every root property that affects output is in the key, so roots differing in any one
            // get separate serializers.
            var key = t.FullName + root.ElementName + root.IsNullable.ToString() + root.DataType + root.Namespace;
            if (DataCaches.XmlSerializers.TryGetValue(key, out var cached))
            {
                return cached as XmlSerializer;
            }
            DataCaches.XmlSerializers[key] = new XmlSerializer(t, root);
            return DataCaches.XmlSerializers[key] as XmlSerializer;
        }
    }
}

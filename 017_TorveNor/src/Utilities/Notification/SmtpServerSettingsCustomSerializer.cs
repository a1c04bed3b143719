/*
 * Turns SmtpServerSettings into DataContractSerializer XML bytes and back. Both methods ignore the
 * type they are given and always use SmtpServerSettings, so only those values round-trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Notification
{
    /// <summary>
    /// Writes SmtpServerSettings values as their data contract, so stored settings read back with
    /// every field.
    /// </summary>
    public class SmtpServerSettingsCustomSerializer : ICustomSerializer
    {
        public byte[] Serialize(Type t, object o)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(SmtpServerSettings));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, o);
                // ToArray copies out the written bytes before the using block disposes the stream.
                return stream.ToArray();
            }
        }

        public object Deserialize(Type t, byte[] data)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(SmtpServerSettings));
            using (MemoryStream stream = new MemoryStream(data))
            {
                // A null data array makes the MemoryStream constructor throw before any reading.
                return serializer.ReadObject(stream);
            }
        }
    }
}

/*
 * Describes one client event: a user, a client event session, an event id and a DataPair payload.
 * It can be serialized with DataContractSerializer, and it also supports the platform's own stream
 * format through Read and Save. Save chooses the payload encoding, and Read reverses it based on
 * which keys are present in the stream.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// KnownType registers NotifyEvent with DataContractSerializer so it can appear where a
    /// member's declared type does not name it.
    /// </summary>
    [DataContract]
    [Writable]
    [KnownType(typeof(TorveNor.ServiceLayer.Services.PeerCache.NotifyEvent))]
    public class EventData : IWritable
    {
        [WritableValue]
        private string userId;
        [WritableValue]
        private string clientEventSessionId;
        [WritableValue]
        private string eventID;
        /// <summary>
        /// Unlike the three fields above, this one has no WritableValue. Save and Read below write
        /// and restore it by hand.
        /// </summary>
        private DataPair data;
        [DataMember]
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        [DataMember]
        public string ClientEventSessionId
        {
            get { return clientEventSessionId; }
            set { clientEventSessionId = value; }
        }
        [DataMember]
        public string EventId
        {
            get { return eventID; }
            set { eventID = value; }
        }
        [DataMember]
        public DataPair Data
        {
            get { return data; }
            set { data = value; }
        }
        public EventData()
        {

        }
        public EventData(string userId, string clientEventSessionId,string eventId, DataPair data)
        {
            this.userId = userId;
            this.clientEventSessionId = clientEventSessionId;
            this.eventID = eventId;
            this.data = data;
        }

        /// <summary>
        /// The presence of "typeName" marks the DataContract encoding. If only "dataValue" is
        /// present, the whole DataPair was written with WritableHelper. If neither key is present,
        /// Data is left as it was.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("typeName"))
            {
                string dataName = stream.GetValue<string>("dataName");
                // When the type name cannot be resolved, outputType is null and Data is not set.
                Type outputType = TypeUtilities.FindTypeByFullName(stream.GetValue<string>("typeName"), true);

                if (outputType != null)
                {
                    DataContractSerializer ser = new DataContractSerializer(outputType);

                    this.Data = new DataPair(dataName, ser.ReadObject(new MemoryStream(stream.GetValue<byte[]>("dataValue"))));
                }
            }
            else if (stream.ContainsValue("dataValue"))
            {
                this.Data = WritableHelper.Read<DataPair>(stream.GetValue<byte[]>("dataValue"));
            }
        }

        /// <summary>
        /// Nothing is written when Data or its OutputValue is null, and Read then leaves Data
        /// untouched.
        /// </summary>
        public void Save(WriteStream stream)
        {
            if (this.Data != null && this.Data.OutputValue != null)
            {
                // Values that implement IWritable or carry WritableAttribute are written as the
                // whole DataPair. Any other value is serialized on its own under its runtime type,
                // and its full type name and pair name are stored beside it so Read can rebuild
                // the DataPair.
                if(data.OutputValue is IWritable || data.OutputValue.GetType().GetCustomAttribute<WritableAttribute>() != null)
                {
                    stream.Add("dataValue", WritableHelper.Write(this.Data));
                }
                else
                {
                    DataContractSerializer ser = new DataContractSerializer(this.Data.OutputValue.GetType());
                    MemoryStream ms = new MemoryStream();
                    ser.WriteObject(ms, this.Data.OutputValue);
                    stream.Add("typeName", this.Data.OutputValue.GetType().FullName);
                    stream.Add("dataName", this.Data.Name);
                    stream.Add("dataValue", ms.ToArray());
                }
            }
        }
    }
}

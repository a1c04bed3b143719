/*
 * Forwards events to the control instance and defines the payload wrapper it uses. The wrapper
 * records the name of the instance that created it and an optional user id. It writes its Value
 * together with that value's type name, so Read can find the type again and restore the object.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class InstanceAwareClientEventHelper
    {
        /// <summary>
        /// Wraps the raw object, stamping it with this instance's name, and sends it only from a
        /// hosted instance unless includeControlInstance forces the send.
        /// </summary>
        public static void SendEvent(string eventID, object data, bool includeControlInstance = false)
        {
            if (InstanceService.CurrentInstanceIsHosted() || includeControlInstance)
            {
                InstanceAwareEventData instanceAwareData = new InstanceAwareEventData(data);
                ServerManagement.Communication.ControlInstanceCommunicationProxy.SendEvent(new Services.ContextData.DataPair(eventID, instanceAwareData));
            }
        }
        /// <summary>
        /// Takes an already-built wrapper, so it keeps whatever InstanceName and UserId it was
        /// created with.
        /// </summary>
        public static void SendEvent(string eventID, InstanceAwareEventData eventData, bool includeControlInstance = false)
        {
            if (InstanceService.CurrentInstanceIsHosted() || includeControlInstance)
            {
                ServerManagement.Communication.ControlInstanceCommunicationProxy.SendEvent(new Services.ContextData.DataPair(eventID, eventData));
            }
        }
    }

    [Writable]
    [DataContract]
    public class InstanceAwareEventData : IPlatformEvent, IWritable
    {
        public InstanceAwareEventData()
        {
        }
        /// <summary>
        /// The instance name is captured at construction, not at send time.
        /// </summary>
        public InstanceAwareEventData(object value)
        {
            InstanceName = Settings.InstanceSettings.AppDomainName;
            Value = value;
        }
        public InstanceAwareEventData(object value, string userid) : this(value)
        {
            UserId = userid;
        }

        [DataMember]
        [WritableValue]
        public string InstanceName { get; private set; }
        [DataMember]
        public object Value { get; private set; }
        [DataMember]
        [WritableValue]
        public string UserId { get; private set; }

        /// <summary>
        /// A missing "OutputValue_type" key means Save saw a null Value, so Value becomes null. A
        /// key that is present but null, or that names a type which cannot be found, throws
        /// LoggedException.
        /// </summary>
        public void Read(ReadStream stream)
        {

            if (!stream.ContainsValue("OutputValue_type"))
            {
                this.Value = null;
                return;
            }

            string valueTypeName = stream.GetValue<string>("OutputValue_type");

            if (valueTypeName == null)
            {
                throw new LoggedException("Type not specified in data pair");
            }

            Type valueType = TypeUtilities.FindTypeByFullName(valueTypeName, true);

            if (valueType == null)
            {
                throw new LoggedException("Could not find type: " + valueTypeName + " in data pair");
            }

            this.Value = stream.GetValue("OutputValue", valueType);
        }

        /// <summary>
        /// A null Value writes nothing, and Read turns that back into null.
        /// </summary>
        public void Save(WriteStream stream)
        {
            if (this.Value == null)
            {
                return;
            }

            Type valueType = this.Value.GetType();

            // The assembly-qualified name is stored, and Read resolves it through
            // TypeUtilities.FindTypeByFullName.
            stream.Add("OutputValue_type", valueType.AssemblyQualifiedName);
            stream.Add("OutputValue", this.Value);
        }
    }
}

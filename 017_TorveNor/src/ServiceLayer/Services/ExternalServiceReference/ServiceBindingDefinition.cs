/*
 * Abstract base for persisted WCF binding settings: subclasses build a concrete Binding, and this
 * class holds the quota and timeout values they share. Each value lives in one backing field that
 * is reached two ways: through private [ORMField] properties and through public
 * [DataMember]/[WritableValue] properties. Both views therefore always read and write the same
 * data. The KnownType attributes let the data contract serializer handle the four listed
 * subclasses wherever a member is declared as this base type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.ServiceModel.Channels;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [DataContract]
    [KnownType(typeof(NetNamedPipeServiceBindingDefinition))]
    [KnownType(typeof(BasicHttpServiceBindingDefinition))]
    [KnownType(typeof(WSHttpServiceBindingDefinition))]
    [KnownType(typeof(NetTcpServiceBindingDefinition))]
    [Writable]
    public abstract class ServiceBindingDefinition : BaseORMEntity
    {
        /// <summary>
        /// Each subclass builds its concrete binding here; this class never copies the stored
        /// quotas onto a binding itself.
        /// </summary>
        public abstract Binding GetBinding();

        /// <summary>
        /// Defaults used by the parameterless constructor: 1,024,000 bytes for a received message,
        /// 16384 for array length and for name table characters, and a 10-minute receive timeout.
        /// </summary>
        private long _maxReceivedMessageSize = 1024000;
        private int _maxArrayLength = 16384;
        private int _maxNameTableCharCount = 16384;
        private TimeSpan _receiveTimeout = new TimeSpan(0, 10, 0);

        [ORMField]
        private long maxReceivedMessageSize 
        { 
            get { return _maxReceivedMessageSize; }
            set { _maxReceivedMessageSize = value; }
        }
        [ORMField]
        private int maxArrayLength 
        {
            get { return _maxArrayLength; }
            set { _maxArrayLength = value; }
        }
        [ORMField]
        private int maxNameTableCharCount 
        {
            get { return _maxNameTableCharCount; }
            set { _maxNameTableCharCount = value; }
        }
        [ORMField]
        private TimeSpan receiveTimeout 
        {
            get { return _receiveTimeout; }
            set { _receiveTimeout = value; }
        }

        protected ServiceBindingDefinition()
        {
        }

        /// <summary>
        /// Sets only the message size and the array length; the name table count and the timeout
        /// keep their field defaults.
        /// </summary>
        public ServiceBindingDefinition(long maxReceivedMessageSize, int maxArrayLength )
        {
            this._maxReceivedMessageSize = maxReceivedMessageSize;
            this._maxArrayLength = maxArrayLength;
        }

        [DataMember]
        [WritableValue]
        public long MaxReceivedMessageSize
        {
            get
            {
                return _maxReceivedMessageSize;
            }
            set
            {
                _maxReceivedMessageSize = value;
            }
        }

        [DataMember]
        [WritableValue]
        public int MaxArrayLength
        {
            get
            {
                return _maxArrayLength;
            }
            set
            {
                _maxArrayLength = value;
            }
        }

        [DataMember]
        [WritableValue]
        public int MaxNameTableCharCount
        {
            get
            {
                return _maxNameTableCharCount;
            }
            set
            {
                _maxNameTableCharCount = value;
            }
        }

        [DataMember]
        [WritableValue]
        public TimeSpan ReceiveTimeout
        {
            get
            {
                return _receiveTimeout;
            }
            set
            {
                _receiveTimeout = value;
            }
        }
        /// <summary>
        /// The label comes from the runtime subclass name split at its capitals, so it follows the
        /// concrete type.
        /// </summary>
        public override string ToString()
        {
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }
    }
}

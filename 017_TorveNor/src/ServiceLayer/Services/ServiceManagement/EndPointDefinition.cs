/*
 * Abstract base for a WCF endpoint description. It holds host, port, message size, array length,
 * string content length and send and receive timeouts, each with a default. Subclasses build a
 * binding from these values, read them back from a binding, clone themselves and report their
 * binding type. Timeouts are kept as whole seconds, so XML serialization writes the seconds
 * properties while the TimeSpan views are ignored. The XmlInclude list lets XmlSerializer
 * round-trip the listed subclasses through this base type.
 */
using System;
using System.Configuration.Install;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.Xml.Serialization;
using System.Collections.Concurrent;

using NUnit.Framework;


using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.AOP;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    [XmlInclude(typeof(BasicHTTPEndPointDefinition))]
    [XmlInclude(typeof(WSHTTPEndPointDefinition))]
    [XmlInclude(typeof(NetNamedEndPointDefinition))]
    [XmlInclude(typeof(NetTcpEndPointDefinition))]
    [XmlInclude(typeof(WebHTTPBindingEndPointDefinition))]
    [XmlInclude(typeof(XMLWebHttpEndpointDefinition))]
    public abstract class EndPointDefinition
    {
        #region Private Fields
        /// <summary>
        /// 20971520 is 20 × 1024 × 1024 bytes, the same figure used as the default array length.
        /// The timeouts default to 600 seconds (10 minutes), and the string limit to 1048576, which
        /// is 1024 × 1024.
        /// </summary>
        private long _maxReceivedMessageSize = 20971520;
        private int _maxArrayLength = 20971520;
        private long _receiveTimeoutSeconds = 600;
        private long _sendTimeoutSeconds = 600;
        private int _maxStringContentLength = 1048576;

        private string host = "localhost";
        /// <summary>
        /// Stays 0 when the parameterless constructor is used and nothing sets Port afterwards.
        /// </summary>
        private int port;
        #endregion

        #region Constructors
        /// <summary>
        /// use to keep serailization tools happy
        /// </summary>
        protected EndPointDefinition()
        {
        }

        protected EndPointDefinition(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// Timeouts and MaxStringContentLength keep their field defaults with this constructor.
        /// </summary>
        protected EndPointDefinition(long maxReceivedMessageSize, int maxArrayLength, string host, int port)
        {
            this._maxReceivedMessageSize = maxReceivedMessageSize;
            this._maxArrayLength = maxArrayLength;
            this.host = host;
            this.port = port;
        }
        #endregion

        #region Public properties
        public abstract BindingType Type { get;}

        public long MaxReceivedMessageSize
        {
            get { return _maxReceivedMessageSize; }
            set { _maxReceivedMessageSize = value; }
        }

        public int MaxArrayLength
        {
            get { return _maxArrayLength; }
            set { _maxArrayLength = value; }
        }

        [XmlIgnore]
        public TimeSpan ReceiveTimeout
        {
            get { return TimeSpan.FromSeconds(_receiveTimeoutSeconds); }
            // The cast drops fractions: a 90.7-second value is stored as 90 and read back as
            // 00:01:30.
            set { _receiveTimeoutSeconds = (long)value.TotalSeconds; }
        }

        [XmlIgnore]
        public TimeSpan SendTimeout
        {
            get { return TimeSpan.FromSeconds(_sendTimeoutSeconds); }
            set { _sendTimeoutSeconds = (long)value.TotalSeconds; }
        }

        /// <summary>
        /// These seconds properties are the form the timeouts take in XML, since the TimeSpan
        /// properties above carry XmlIgnore.
        /// </summary>
        public long ReceiveTimeoutSeconds
        {
            get { return _receiveTimeoutSeconds; }
            set { _receiveTimeoutSeconds = (long)value; }
        }

        public long SendTimeoutSeconds
        {
            get { return _sendTimeoutSeconds; }
            set { _sendTimeoutSeconds = (long)value; }
        }

        public int MaxStringContentLength
        {
            get { return _maxStringContentLength; }
            set { _maxStringContentLength = value; }
        }
        #endregion

        public abstract void SetBinding(Binding binding);
        public abstract Binding GetBinding();

        /// <summary>
        /// Return new object to permit modifications with changing current object
        /// </summary>
        public abstract EndPointDefinition Clone();

        /// <summary>
        /// Host, port and MaxStringContentLength are not part of this summary.
        /// </summary>
        public override string ToString()
        {
            return String.Format("MaxArrayLength {0}, MaxReceivedMessageSize {1}, ReceiveTimeout {2}, SendTimeout {3}",
                MaxArrayLength, MaxReceivedMessageSize, ReceiveTimeout, SendTimeout);
        }

        #region Public Properties
        [DataMember]
        public string Host
        {
            get { return this.host; }
            set { this.host = value; }
        }

        [DataMember]
        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }
        #endregion

        public virtual string GetUrl(string serviceName)
        {
            return string.Format("{0}://{1}:{2}/{3}",
                this.GetBinding().Scheme,
                this.host,
                this.port,
                StringUtils.StripInvalidCharactersFromLanguageName(serviceName));
        }

        /// <summary>
        /// Copies host, port, array and message limits and both timeouts into a fresh T. Subclasses
        /// copy their own fields afterwards, and any field not set here, such as
        /// MaxStringContentLength, keeps the new instance's default. The timeouts round-trip
        /// exactly because they are already whole seconds.
        /// </summary>
        protected T Clone<T>() where T : EndPointDefinition, new()
        {
            T rtn = new T();

            rtn.Host = this.Host;
            rtn.MaxArrayLength = this.MaxArrayLength;
            rtn.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            rtn.Port = this.Port;
            rtn.ReceiveTimeout = this.ReceiveTimeout;
            rtn.SendTimeout = this.SendTimeout;

            return rtn;
        }
    }
}

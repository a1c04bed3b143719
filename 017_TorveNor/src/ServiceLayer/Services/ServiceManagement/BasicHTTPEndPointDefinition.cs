/*
 * Describes three service endpoints, basic HTTP, WS-HTTP and net TCP, each of which turns its
 * stored size limits, timeouts and security mode into a new WCF binding and reads them back from
 * one. GetBinding and SetBinding map each class's security enum to the WCF one with a switch and
 * throw LoggedException for any value outside the listed cases. The HTTP classes also build the
 * service address from the current instance settings, using https for the transport security
 * modes. Each class overrides Clone to copy its own SecurityMode after the base Clone<T>, and
 * ToString to append it.
 */
using TorveNor.Data.ORMapper;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    #region EndPointDefinition

    /// <summary>
    /// Basic HTTP endpoint. The security mode decides both the reported binding type and whether
    /// the URL uses https.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Serializable]
    public class BasicHTTPEndPointDefinition : EndPointDefinition
    {
        #region Constructors

        /// <summary>
        /// Host and port go to the base class; SecurityMode starts as None in both constructors.
        /// </summary>
        public BasicHTTPEndPointDefinition() : base() { }
        public BasicHTTPEndPointDefinition(string host, int port) : base(host, port)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to None, which gives an http URL and an unsecured binding.
        /// </summary>
        BasicHttpSecurityType _securityMode = BasicHttpSecurityType.None;
        public BasicHttpSecurityType SecurityMode
        {
            get
            {
                return _securityMode;
            }
            set
            {
                _securityMode = value;
            }
        }

        public override BindingType Type
        {
            get
            {
                // Only Transport counts as HTTPS. TransportWithMessageCredential still reports
                // BasicHTTP, although GetUrl uses https for it as well.
                if (this.SecurityMode == BasicHttpSecurityType.Transport)
                {
                    return BindingType.BasicHTTPS;
                }
                else
                {
                    return BindingType.BasicHTTP;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new binding on every call from the stored size and time limits. Changing the
        /// definition afterwards does not affect bindings already handed out.
        /// </summary>
        public override Binding GetBinding()
        {
            // Every limit comes from the base definition, so all three endpoint types fill their
            // bindings from the same stored values.
            var result = new BasicHttpBinding();
            result.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            result.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
            result.ReceiveTimeout = this.ReceiveTimeout;
            result.SendTimeout = this.SendTimeout;
            result.ReaderQuotas.MaxStringContentLength = this.MaxStringContentLength;
            // Streamed transfer means messages are not buffered whole. Message security needs
            // buffered transfer. MaxReceivedMessageSize still caps the total size.
            result.TransferMode = this.SecurityMode == BasicHttpSecurityType.Message ? TransferMode.Buffered : TransferMode.Streamed;
            // Each value maps to the WCF member of the same name.
            switch (this.SecurityMode)
            {
                case BasicHttpSecurityType.None:
                    result.Security.Mode = BasicHttpSecurityMode.None;
                    break;
                case BasicHttpSecurityType.Transport:
                    result.Security.Mode = BasicHttpSecurityMode.Transport;
                    break;
                case BasicHttpSecurityType.Message:
                    result.Security.Mode = BasicHttpSecurityMode.Message;
                    break;
                case BasicHttpSecurityType.TransportCredentialOnly:
                    result.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                    break;
                case BasicHttpSecurityType.TransportWithMessageCredential:
                    result.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                    break;
                // Any enum value outside the five named cases, such as an integer cast to the
                // enum, ends here.
                default:
                    throw new LoggedException("unhandled security type");
            }
            return result;
        }

        #endregion

        /// <summary>
        /// The subclass field is copied on top of whatever the base Clone&lt;T&gt; fills in.
        /// </summary>
        public override EndPointDefinition Clone()
        {
            // The copy already has the concrete type, so its SecurityMode can be set directly.
            BasicHTTPEndPointDefinition result = Clone<BasicHTTPEndPointDefinition>();
            result.SecurityMode = this.SecurityMode;
            return result;
        }

        /// <summary>
        /// The binding must be a BasicHttpBinding, otherwise the cast throws InvalidCastException.
        /// Only the message size, array length, receive timeout and security mode are read.
        /// SendTimeout and MaxStringContentLength keep their current values.
        /// </summary>
        public override void SetBinding(Binding binding)
        {
            // Each access casts again. A binding of another type throws at this first cast, before
            // any field changes.
            this.MaxReceivedMessageSize = ((BasicHttpBinding)binding).MaxReceivedMessageSize;
            this.MaxArrayLength = ((BasicHttpBinding)binding).ReaderQuotas.MaxArrayLength;
            // ReceiveTimeout lives on the Binding base class, so it needs no cast.
            this.ReceiveTimeout = binding.ReceiveTimeout;
            // The two security enums map one to one, so a GetBinding then SetBinding round trip
            // keeps the mode.
            switch ( ((BasicHttpBinding)binding).Security.Mode)
            {
                case BasicHttpSecurityMode.None:
                    this.SecurityMode = BasicHttpSecurityType.None;
                    break;
                case BasicHttpSecurityMode.Transport:
                    this.SecurityMode = BasicHttpSecurityType.Transport;
                    break;
                case BasicHttpSecurityMode.Message:
                    this.SecurityMode = BasicHttpSecurityType.Message;
                    break;
                case BasicHttpSecurityMode.TransportCredentialOnly:
                    this.SecurityMode = BasicHttpSecurityType.TransportCredentialOnly;
                    break;
                case BasicHttpSecurityMode.TransportWithMessageCredential:
                    this.SecurityMode = BasicHttpSecurityType.TransportWithMessageCredential;
                    break;
                default :
                    // Reached only by a mode outside the five named; by then size, array length
                    // and timeout have already been copied.
                    throw new LoggedException("unhandled security mode");
            }
        }

        public override string ToString()
        {
            // A null from the base becomes a LoggedException rather than a string holding only the
            // suffix. Example: base text X with Transport gives "X, SecurityMode : Transport".
            string baseToString = base.ToString();
            if (baseToString == null)
            {
                throw new LoggedException("baseToString is null");
            }
            return baseToString + String.Format(", SecurityMode : {0}" , SecurityMode);
        }

        public override string GetUrl(String serviceName)
        {
            // The URL depends on the current instance, so both checks run before anything is
            // built; either failure throws LoggedException.
            if (Settings.InstanceSettings == null)
            {
                throw new LoggedException("there's no current instance.");
            }
            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName))
            {
                throw new LoggedException("InstanceSettings.AppDomainName cannot be null nor empty");
            }

            String protocol = "http";
            // TransportCredentialOnly, Message and None keep http.
            if (this.SecurityMode == BasicHttpSecurityType.Transport || this.SecurityMode == BasicHttpSecurityType.TransportWithMessageCredential)
            {
                protocol = "https";
            }

            string virtualDirectory = Settings.InstanceSettings.VirtualDirectory;
            // A virtual directory gets a leading slash; a null or empty one adds nothing to the
            // path.
            if(!string.IsNullOrEmpty(virtualDirectory))
            {
                virtualDirectory = "/" + virtualDirectory;
            }
            // Placeholders are out of argument order: {4} is the protocol and {5} is the virtual
            // directory.
            return String.Format("{4}://{0}:{1}{5}/{2}/API/{3}", Host, Port, Settings.InstanceSettings.AppDomainName, StringUtils.StripInvalidCharactersFromLanguageName(serviceName),protocol, virtualDirectory);
        }
    }
    #endregion

    #region WSHTTPEndPointDefinition
    /// <summary>
    /// WS-HTTP endpoint. Type is always WSHTTP, even when Transport security switches the URL to
    /// https.
    /// </summary>
    [DataContract]
    [Serializable]

    public class WSHTTPEndPointDefinition : EndPointDefinition
    {
        #region Properties

        /// <summary>
        /// Starts as None, giving http URLs.
        /// </summary>
        SecurityType _securityMode = SecurityType.None;
        public SecurityType SecurityMode
        {
            get
            {
                return this._securityMode;
            }
            set
            {
                this._securityMode = value;
            }
        }

        #endregion

        #region Methods

        public override Binding GetBinding()
        {
            // No streamed transfer mode is set here, unlike the basic HTTP binding.
            var result = new WSHttpBinding();
            // Same limits as the basic HTTP binding, read from the base definition.
            result.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            result.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
            result.ReceiveTimeout = this.ReceiveTimeout;
            result.SendTimeout = this.SendTimeout;
            result.ReaderQuotas.MaxStringContentLength = this.MaxStringContentLength;

            // Any SecurityType value other than these four throws.
            switch (this.SecurityMode)
            {
                case SecurityType.None:
                    result.Security.Mode = System.ServiceModel.SecurityMode.None;
                    break;
                case SecurityType.Transport:
                    result.Security.Mode = System.ServiceModel.SecurityMode.Transport;
                    break;
                case SecurityType.Message:
                    result.Security.Mode = System.ServiceModel.SecurityMode.Message;
                    break;
                case SecurityType.TransportWithMessageCredential:
                    result.Security.Mode = System.ServiceModel.SecurityMode.TransportWithMessageCredential;
                    break;
                default:
                    throw new LoggedException("unhandled security type");
            }
            return result;
        }

        public override BindingType Type
        {
            get { return BindingType.WSHTTP; }
        }

        /// <summary>
        /// The binding must be a WSHttpBinding. As with basic HTTP, SendTimeout and
        /// MaxStringContentLength are not read back.
        /// </summary>
        public override void SetBinding(Binding binding)
        {
            // The cast throws for a binding of another type before any field is written.
            this.MaxReceivedMessageSize = ((WSHttpBinding)binding).MaxReceivedMessageSize;
            this.MaxArrayLength = ((WSHttpBinding)binding).ReaderQuotas.MaxArrayLength;
            this.ReceiveTimeout = binding.ReceiveTimeout;
            // The four WCF modes map back one to one; any other mode throws after the limits have
            // been copied.
            switch ( ((WSHttpBinding)binding).Security.Mode)
            {
                case System.ServiceModel.SecurityMode.None:
                    this.SecurityMode = SecurityType.None;
                    break;
                case System.ServiceModel.SecurityMode.Transport:
                    this.SecurityMode = SecurityType.Transport;
                    break;
                case System.ServiceModel.SecurityMode.Message:
                    this.SecurityMode = SecurityType.Message;
                    break;
                case System.ServiceModel.SecurityMode.TransportWithMessageCredential:
                    this.SecurityMode = SecurityType.TransportWithMessageCredential;
                    break;
                default :
                    throw new LoggedException("unhandled security mode");
            }

        }

        #endregion

        public override string ToString()
        {
            // Same null guard and suffix as the basic HTTP endpoint.
            string baseToString = base.ToString();
            if (baseToString == null)
            {
                throw new LoggedException("baseToString is null");
            }
            
            return baseToString + String.Format(", SecurityMode : {0}" , SecurityMode);
        }

        /// <summary>
        /// Both constructors leave SecurityMode at None.
        /// </summary>
        public WSHTTPEndPointDefinition(string host, int port) : base(host, port)
        {
        }
        public WSHTTPEndPointDefinition() : base()
        {
        }
        

        public override string GetUrl(string serviceName)
        {
            if (Settings.InstanceSettings == null)
            {
                throw new LoggedException("there's no current instance.");
            }

            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName))
            {
                throw new LoggedException("InstanceSettings.AppDomainName cannot be null nor empty");
            }

            // Transport and TransportWithMessageCredential switch to https; None and Message stay
            // on http.
            String protocol = "http";
            if (this.SecurityMode == SecurityType.Transport || this.SecurityMode == SecurityType.TransportWithMessageCredential)
            {
                protocol = "https";
            }

            string virtualDirectory = Settings.InstanceSettings.VirtualDirectory;
            if(!string.IsNullOrEmpty(virtualDirectory))
            {
                virtualDirectory = "/" + virtualDirectory;
            }

            return String.Format("{4}://{0}:{1}{5}/{2}/API/{3}/WSHTTP", Host, Port, Settings.InstanceSettings.AppDomainName, StringUtils.StripInvalidCharactersFromLanguageName(serviceName),protocol, virtualDirectory);
        }

        public override EndPointDefinition Clone()
        {
            // Copies the subclass mode after Clone<T>, as the other endpoint types do.
            WSHTTPEndPointDefinition result = Clone<WSHTTPEndPointDefinition>();
            result.SecurityMode = this.SecurityMode;
            return result;
        }
    }
    #endregion

    #region NetTcpEndPointDefinition
    /// <summary>
    /// Net TCP endpoint. Its stored port can be changed in place through SetPort.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Serializable]
    public class NetTcpEndPointDefinition : EndPointDefinition
    {
        #region Methods

        #region Properties
        /// <summary>
        /// Starts as None.
        /// </summary>
        SecurityType _securityMode = SecurityType.None;
        public SecurityType SecurityMode
        {
            get
            {
                return this._securityMode;
            }
            set
            {
                this._securityMode = value;
            }
        }

        public override EndPointDefinition Clone()
        {
            NetTcpEndPointDefinition result = Clone<NetTcpEndPointDefinition>();
            result.SecurityMode = this.SecurityMode;
            return result;
        }
        #endregion
        public override Binding GetBinding()
        {
            // Built fresh on every call from the base definition's limits; no transfer mode is set
            // here.
            var result = new NetTcpBinding();
            result.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            result.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
            result.ReceiveTimeout = this.ReceiveTimeout;
            result.SendTimeout = this.SendTimeout;
            result.ReaderQuotas.MaxStringContentLength = this.MaxStringContentLength;

            switch (this.SecurityMode)
            {
                case SecurityType.None:
                    result.Security.Mode = System.ServiceModel.SecurityMode.None;
                    break;
                case SecurityType.Transport:
                    result.Security.Mode = System.ServiceModel.SecurityMode.Transport;
                    break;
                case SecurityType.Message:
                    result.Security.Mode = System.ServiceModel.SecurityMode.Message;
                    break;
                case SecurityType.TransportWithMessageCredential:
                    result.Security.Mode = System.ServiceModel.SecurityMode.TransportWithMessageCredential;
                    break;
                default:
                    throw new LoggedException("unhandled security type");
            }

            return result;

        }

        public override BindingType Type
        {
            get { return BindingType.NetTCP; }
        }

        /// <summary>
        /// The binding must be a NetTcpBinding, otherwise the cast throws.
        /// </summary>
        public override void SetBinding(Binding binding)
        {
            // The first cast throws for a binding of another type before anything is written.
            // SendTimeout and MaxStringContentLength are not read back.
            this.MaxReceivedMessageSize = ((NetTcpBinding)binding).MaxReceivedMessageSize;
            this.MaxArrayLength = ((NetTcpBinding)binding).ReaderQuotas.MaxArrayLength;
            this.ReceiveTimeout = binding.ReceiveTimeout;

            // The four modes map one to one; any other throws after the limits have already been
            // copied.
            switch (((NetTcpBinding)binding).Security.Mode)
            {
                case System.ServiceModel.SecurityMode.None:
                    this.SecurityMode = SecurityType.None;
                    break;
                case System.ServiceModel.SecurityMode.Transport:
                    this.SecurityMode = SecurityType.Transport;
                    break;
                case System.ServiceModel.SecurityMode.Message:
                    this.SecurityMode = SecurityType.Message;
                    break;
                case System.ServiceModel.SecurityMode.TransportWithMessageCredential:
                    this.SecurityMode = SecurityType.TransportWithMessageCredential;
                    break;
                default :
                    throw new LoggedException("unhandled security mode");
            }
        }

        public override string ToString()
        {
            string baseToString = base.ToString();
            if (baseToString == null)
            {
                throw new LoggedException("baseToString is null");
            }
            return baseToString + String.Format(", SecurityMode : {0}" , SecurityMode);
        }

        /// <summary>
        /// Host and port go to the base; SecurityMode stays None.
        /// </summary>
        public NetTcpEndPointDefinition(string host, int port) : base(host, port)
        {
        }
        public NetTcpEndPointDefinition() : base()
        {
        }
        #endregion
        /// <summary>
        /// Loads the stored definition by id, changes only its port and stores it back. Every other
        /// field stays as persisted.
        /// </summary>
        public static void SetPort(AbstractUserContext userContext, String entityId, int port)
            {
            // Only null is rejected here; an empty id goes on to the existence check.
            if (entityId == null)
            {
                throw new ArgumentNullException("entityId");
            }
            ORM<NetTcpEndPointDefinition> orm = new ORM<NetTcpEndPointDefinition>();
            // Existence is checked before Fetch, so an unknown id surfaces as a LoggedException
            // before anything is loaded or stored.
            if (!orm.Exists(entityId,false,false))
            {
                throw new LoggedException("entity does not exist");
            }
            NetTcpEndPointDefinition objToStore = orm.Fetch(entityId,false,false);
                // Only Port changes on the loaded object before the same mapper stores it back.
                objToStore.Port = port;
            orm.Store(objToStore);
            }
}

    #endregion
}

/*
 * Named-pipe endpoint description. It adds a pipe security setting to the shared limits, turns
 * those values into a NetNamedPipeBinding, and reads them back from one. It also builds a net.pipe
 * URL from the current instance's app domain name rather than from the port. A static helper loads
 * a stored definition through the ORM, changes its port and stores it again. Only the None and
 * Transport security values are mapped in either direction; any other value throws
 * LoggedException.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [Serializable]
    [ORMEntity()]
    [DataContract]
    public class NetNamedEndPointDefinition : EndPointDefinition
    {
        #region Private Fields

        /// <summary>
        /// Persisted through the enum converter. With the parameterless constructor it holds the
        /// enum's zero value until set.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        private NetNamedPipeSecurityType _securityMode;
        #endregion

        #region Public Properties

        [DataMember]
        public NetNamedPipeSecurityType SecurityMode
        {
            get { return this._securityMode; }
            set { this._securityMode = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The port is set to -1 because the named-pipe URL built by GetUrl below does not use it.
        /// </summary>
        public NetNamedEndPointDefinition(string host)
            : base(host, -1)
        {
        }

        public NetNamedEndPointDefinition(string host, NetNamedPipeSecurityType securityMode)
            : base(host, -1)
        {
            this._securityMode = securityMode;
        }
        #endregion

        /// <summary>
        /// use to keep serailization tools happy
        /// </summary>
        public NetNamedEndPointDefinition()
        {
        }

        /// <summary>
        /// The base Clone&lt;T&gt; copies the shared fields; the security mode is copied here
        /// because the base type has no knowledge of it.
        /// </summary>
        public override EndPointDefinition Clone()
        {
            NetNamedEndPointDefinition rtn = this.Clone<NetNamedEndPointDefinition>();

            rtn.SecurityMode = this.SecurityMode;
            return rtn;
        }
        /// <summary>
        /// Builds a new binding on each call, copying size limits, both timeouts and the string
        /// content quota before mapping the security setting.
        /// </summary>
        public override Binding GetBinding()
        {
            NetNamedPipeBinding rtn = new NetNamedPipeBinding();

            rtn.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            rtn.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
            rtn.ReceiveTimeout = this.ReceiveTimeout;
            rtn.SendTimeout = this.SendTimeout;
            rtn.ReaderQuotas.MaxStringContentLength = this.MaxStringContentLength;

            switch (SecurityMode)
            {
                case NetNamedPipeSecurityType.None:
                    rtn.Security.Mode = NetNamedPipeSecurityMode.None;
                    break;
                case NetNamedPipeSecurityType.Transport:
                    rtn.Security.Mode = NetNamedPipeSecurityMode.Transport;
                    break;
                default:
                    // Any security value other than None or Transport stops binding creation here.
                    throw new LoggedException("unhandled security type");
            }

            return rtn;

        }

        public override string GetUrl(string serviceName)
        {
            if (Settings.InstanceSettings == null)
                throw new LoggedException("there's no current instance.");

            if (String.IsNullOrEmpty(Settings.InstanceSettings.AppDomainName))
                throw new LoggedException("InstanceSettings.AppDomainName cannot be null nor empty");

            return String.Format("net.pipe://{0}/decisions/{1}/{2}",
                this.Host,
                Settings.InstanceSettings.AppDomainName,
                 StringUtils.StripInvalidCharactersFromLanguageName(serviceName),
                Settings.InstanceSettings.VirtualDirectory);
        }

        public override BindingType Type
        {
            get
            {
                return BindingType.NetNamedPipe;
            }
        }

        /// <summary>
        /// The binding must be a NetNamedPipeBinding; for any other type the as casts yield null
        /// and the first line throws. Only message size, array length, receive timeout and security
        /// mode are read back.
        /// </summary>
        public override void SetBinding(Binding binding)
        {
            this.MaxReceivedMessageSize = (binding as NetNamedPipeBinding).MaxReceivedMessageSize;
            this.MaxArrayLength = (binding as NetNamedPipeBinding).ReaderQuotas.MaxArrayLength;
            this.ReceiveTimeout = binding.ReceiveTimeout;

            switch ((binding as NetNamedPipeBinding).Security.Mode)
            {
                case NetNamedPipeSecurityMode.None:
                    SecurityMode = NetNamedPipeSecurityType.None;
                    break;
                case NetNamedPipeSecurityMode.Transport:
                    SecurityMode = NetNamedPipeSecurityType.Transport;
                    break;
                default:
                    throw new LoggedException("unhandled security mode");
            }

        }
        /// <summary>
        /// Appends the security mode to the base summary.
        /// </summary>
        public override string ToString()
        {
            String baseToString = base.ToString();
            if (baseToString == null)
            {
                throw new LoggedException("baseToString is null");
            }
            return baseToString + String.Format(", SecurityMode : {0}", this.SecurityMode);
        }

        /// <summary>
        /// Rejects a null id with ArgumentNullException and an id with no stored record with
        /// LoggedException. Otherwise it fetches the record, replaces only its port and stores it
        /// back.
        /// </summary>
        public static void SetPort(AbstractUserContext userContext, string entityId, int port)
        {
            if (entityId == null)
            {
                throw new ArgumentNullException("entityId");
            }

            ORM<NetNamedEndPointDefinition> orm = new ORM<NetNamedEndPointDefinition>();

            // Checking existence first means the Fetch result below is used without a null check.
            if (!orm.Exists(entityId, false, false))
            {
                throw new LoggedException("entity does not exist");
            }

            NetNamedEndPointDefinition proxy = orm.Fetch(entityId, false, false);

            proxy.Port = port;

            orm.Store(proxy);
        }
    }
}

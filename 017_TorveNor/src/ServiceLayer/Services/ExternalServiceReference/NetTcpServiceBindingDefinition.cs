/*
 * Persists and serializes the settings of a WCF NetTcpBinding. Taking a live binding, the
 * constructor sends the size limits to the base class and maps the WCF security mode onto
 * SecurityType. GetBinding does the reverse and builds a new NetTcpBinding from the stored values.
 * The ORM sees the key and mode through members marked ORMPrimaryKeyField and ORMField, while
 * SecurityMode is the public data member. Both mode members share one backing field.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities.Data;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    #region NetTcpServiceBindingDefinition

    /// <summary>
    /// Generic class to represent a service component.
    /// </summary>
    [ORMEntity("net_tcp_service_binding", OldName = "net_tcp_service_binding_definition")]
    [DataContract]
    [Writable]
    public class NetTcpServiceBindingDefinition : ServiceBindingDefinition, IDataAccessorSetFast
    {
        #region Private Fields

        /// <summary>
        /// Primary key column for the ORM; the public Id property reads and writes this same field.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        private SecurityType _securityModeField;

        #endregion

        #region IDataAccessorSetFast Members

        /// <summary>
        /// Matching is case-sensitive, and "Id" and "id" both end up in the same field. A
        /// non-string value becomes null through the as cast, so passing 5 stores null. Any other
        /// name is passed to the base class, whose result is returned.
        /// </summary>
        public override bool SetValueFast(string name, object value___UniqueName)
        {
            switch (name)
            {
                case "Id":
                    Id = value___UniqueName as string;
                    return true;
                case "id":
                    this.id = value___UniqueName as string;
                    return true;

                default:
                    return base.SetValueFast(name, value___UniqueName);
            }
        }

        /// <summary>
        /// Both spellings return true with the same value; other names take the base class's result
        /// and out value as they are.
        /// </summary>
        public override bool GetValueFast(string name, out object accessResultValue___UniqueName)
        {
            accessResultValue___UniqueName = null;

            switch (name)
            {
                case "id":
                    accessResultValue___UniqueName = this.id;
                    return true;
                case "Id":
                    accessResultValue___UniqueName = Id;
                    return true;
                default:
                    return base.GetValueFast(name, out accessResultValue___UniqueName);
            }
        }
        #endregion
        #region Public Properties
        // PropertyHidden because this is not a value that user should be able to modify
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Private mapping that lets the ORM load and store the security mode through the same
        /// field as the public SecurityMode.
        /// </summary>
        [ORMField]
        private TorveNor.ServiceLayer.Services.ServiceManagement.SecurityType securityModeField
        {
            get { return _securityModeField; }
            set { _securityModeField = value; }
        }

        [WritableValue]
        [DataMember]
        public SecurityType SecurityMode
        {
            get { return _securityModeField; }
            set { _securityModeField = value; }
        }

    #endregion
    #region Methods
    /// <summary>
    /// Leaves every value at its default; SecurityMode then holds the enum's default value.
    /// </summary>
    public NetTcpServiceBindingDefinition()
    {
    }

    /// <summary>
    /// The base class receives MaxReceivedMessageSize and MaxArrayLength from the binding;
    /// ReceiveTimeout is not taken from it here. A null binding throws before the body runs, while
    /// the base arguments are being read.
    /// </summary>
    public NetTcpServiceBindingDefinition(NetTcpBinding binding)
    : base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
    {
        // Maps each of the four WCF modes one to one; any other mode throws NotSupportedException,
        // so no object is created for it.
        switch (binding.Security.Mode)
        {
            case System.ServiceModel.SecurityMode.None:
                this._securityModeField = SecurityType.None;
                break;
            case System.ServiceModel.SecurityMode.Transport:
                this._securityModeField = SecurityType.Transport;
                break;
            case System.ServiceModel.SecurityMode.Message:
                this._securityModeField = SecurityType.Message;
                break;
            case System.ServiceModel.SecurityMode.TransportWithMessageCredential:
                this._securityModeField = SecurityType.TransportWithMessageCredential;
                break;
            default:
                throw new NotSupportedException(string.Format("security mode '{0}' is not supported", binding.Security.Mode));
        }
    }

    /// <summary>
    /// Builds a new binding on every call from the base-class size, timeout and array limits, then
    /// maps the stored mode back, so Transport stored gives Transport on the binding.
    /// </summary>
    public override Binding GetBinding()
    {
        NetTcpBinding binding = new NetTcpBinding();

        binding.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
        binding.ReceiveTimeout = this.ReceiveTimeout;
        binding.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;

        switch (_securityModeField)
        {
            case SecurityType.None:
                binding.Security.Mode = System.ServiceModel.SecurityMode.None;
                break;
            case SecurityType.Transport:
                binding.Security.Mode = System.ServiceModel.SecurityMode.Transport;
                break;
            case SecurityType.Message:
                binding.Security.Mode = System.ServiceModel.SecurityMode.Message;
                break;
            case SecurityType.TransportWithMessageCredential:
                binding.Security.Mode = System.ServiceModel.SecurityMode.TransportWithMessageCredential;
                break;
            default:
                // Reached only when the field holds a value outside the four named SecurityType
                // members, for example an integer cast to the enum.
                throw new NotSupportedException(string.Format("not supported case '{0}'", this._securityModeField));
        }
        return binding;
    }

    #endregion
    }

    #endregion
}

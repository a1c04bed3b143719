/*
 * Persists and serializes the settings of a WCF WSHttpBinding. It follows the same pattern as the
 * net.tcp definition, with the message encoding stored as well. Taking a live binding, the
 * constructor sends the size limits to the base class, maps the WCF security mode onto
 * SecurityType and copies the encoding. GetBinding builds a new WSHttpBinding from those stored
 * values. The mode and the encoding each have a private ORM-mapped property and a public data
 * member over one shared backing field. SetValueFast and GetValueFast handle only the key names
 * themselves.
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
    /// <summary>
    /// Generic class to represent a service component.
    /// </summary>
    [ORMEntity("wshttp_service_binding", OldName = "wshttp_service_binding_definition")]
    [DataContract]
    [Writable]
    public class WSHttpServiceBindingDefinition : ServiceBindingDefinition, IDataAccessorSetFast
    {
        #region Private Fields

        /// <summary>
        /// Primary key column for the ORM; the public Id property reads and writes this same field.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        private SecurityType _securityModeField;

        /// <summary>
        /// Backing store for both the ORM-mapped messageEncoding and the public MesssageEncoding
        /// property.
        /// </summary>
        private WSMessageEncoding _messageEncoding;

        #endregion

        #region IDataAccessorSetFast Members

        /// <summary>
        /// Matching is case-sensitive, and "Id" and "id" both store into the same field. A
        /// non-string value becomes null through the as cast. Other names are passed to the base
        /// class, whose result is returned.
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
        /// Both spellings return true with the same value; any other name takes the base class's
        /// return value and out value unchanged.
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
        /// Private mappings let the ORM persist the mode and the encoding through the same fields
        /// as the public properties below.
        /// </summary>
        [ORMField]
        private TorveNor.ServiceLayer.Services.ServiceManagement.SecurityType securityModeField
        {
            get { return _securityModeField; }
            set { _securityModeField = value; }
        }

        [ORMField]
        private WSMessageEncoding messageEncoding
        {
            get { return _messageEncoding; }
            set { _messageEncoding = value; }
        }

        [WritableValue]
        [DataMember]
        public SecurityType SecurityMode
        {
            get { return _securityModeField; }
            set { _securityModeField = value; }
        }

        [WritableValue]
        [DataMember]
        public WSMessageEncoding MesssageEncoding
        {
            get { return _messageEncoding; }
            set { _messageEncoding = value; }
        }

    #endregion
        #region Constructors

        /// <summary>
        /// Leaves all values at their defaults, including the enum defaults for the security mode
        /// and the encoding.
        /// </summary>
        public WSHttpServiceBindingDefinition()
    {
    }

    /// <summary>
    /// The base class gets MaxReceivedMessageSize and MaxArrayLength; ReceiveTimeout is not read
    /// from the binding here. A null binding throws while the base arguments are evaluated.
    /// </summary>
    public WSHttpServiceBindingDefinition(WSHttpBinding binding)
    : base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
    {
        // Maps each of the four WCF modes one to one; any other mode throws NotSupportedException
        // before the encoding is copied.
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

        // The encoding is copied unchanged, so whatever WSMessageEncoding the source binding used
        // comes back from GetBinding.
        this.MesssageEncoding = binding.MessageEncoding;
    }

    #endregion
    #region Methods
    /// <summary>
    /// Creates a new binding on each call. It applies the size, timeout and array limits from the
    /// base class and the stored encoding, then maps the stored mode back, so Message stored gives
    /// Message on the binding.
    /// </summary>
    public override Binding GetBinding()
    {
        WSHttpBinding binding = new WSHttpBinding();

        binding.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
        binding.ReceiveTimeout = this.ReceiveTimeout;
        binding.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
        binding.MessageEncoding = this.MesssageEncoding;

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
                // Reached only for a SecurityType value outside the four named members, for
                // example an integer cast to the enum.
                throw new NotSupportedException(string.Format("not supported case '{0}'", this._securityModeField));
        }
        return binding;
    }
    #endregion
}
}

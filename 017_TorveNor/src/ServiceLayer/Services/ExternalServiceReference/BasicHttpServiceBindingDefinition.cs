/*
 * Stores the settings of a WCF BasicHttpBinding as a persistable, serializable entity and rebuilds
 * a binding from them. The BasicHttpBinding constructor reads a live binding's security mode,
 * basic-auth flag and message encoding, and passes its maximum received message size and maximum
 * array length to the base class. GetBinding does the reverse: it builds a new BasicHttpBinding
 * from these stored values and the limits held by the base class. Three backing fields are shared
 * by the public DataMember properties and the private ORMField properties, so both access paths
 * see the same values. SetValueFast and GetValueFast give name-based access to the id and the
 * basic-auth flag, and pass every other name to the base class.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using BasicHttpSecurityMode = System.ServiceModel.BasicHttpSecurityMode;
using System;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference {
    [ORMEntity("basic_http_service_binding", OldName="basic_http_service_binding_definition")]
	[DataContract]
    [Writable]
    public class BasicHttpServiceBindingDefinition : ServiceBindingDefinition, TorveNor.Utilities.Data.IDataAccessorSetFast {
	
        /// <summary>
        /// Primary key for the ORM mapping; it stays null until something assigns it.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        string id = null;
	
        [PropertyHidden]
        public string Id { 
            get { 
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        /// <summary>
        /// These fields back both the public properties and the private ORMField properties further
        /// down, so a write through either one changes both.
        /// </summary>
        BasicHttpSecurityType _securityModeField;
        bool _useBasicAuthentication;
        System.ServiceModel.WSMessageEncoding _messageEncoding;

        [DataMember]
        [WritableValue]
        public BasicHttpSecurityType SecurityMode { 
            get { 
                return this._securityModeField;
            }
            set {
                this._securityModeField = value;
            }
        }

        [DataMember]
        [WritableValue]
        public bool UseBasicAuthentication { 
            get { 
                return this._useBasicAuthentication;
            }
            set {
                this._useBasicAuthentication = value;
            }
        }
        
        [DataMember]
        [WritableValue]
        public WSMessageEncoding MesssageEncoding { 
            get { 
                return this._messageEncoding;
            }
            set {
                this._messageEncoding = value;
            }
        }
		
        public BasicHttpServiceBindingDefinition() : base()
        {
        }

        /// <summary>
        /// Security.Mode maps one to one onto BasicHttpSecurityType. Only the Transport case reads
        /// the client credential type, so the other modes leave UseBasicAuthentication at its
        /// default of false. For example, Transport with a Windows client credential type stores
        /// Transport and false.
        /// </summary>
        public BasicHttpServiceBindingDefinition(BasicHttpBinding binding) : base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
        {
            switch (binding.Security.Mode)
            {
                case BasicHttpSecurityMode.None:
                    this._securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.None;
                    break;
                case BasicHttpSecurityMode.Message:
                    this._securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Message;
                    break;
                case BasicHttpSecurityMode.Transport:
                    this._securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Transport;
                    this.UseBasicAuthentication = (binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic);
                    break;
                case BasicHttpSecurityMode.TransportCredentialOnly:
                    this._securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportCredentialOnly;
                    break;
                case BasicHttpSecurityMode.TransportWithMessageCredential:
                    this._securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportWithMessageCredential;
                    break;

                // A mode outside the five listed cases throws, so construction fails instead of
                // storing a mode that has no mapping.
                default:
                    throw new NotSupportedException($"security mode '{binding.Security.Mode}' is not supported");
            }
            this._messageEncoding = binding.MessageEncoding;
        }

        #region ISetValue Members

        /// <summary>
        /// Names match exactly and case-sensitively, and three spellings are accepted for the flag.
        /// A null flag value leaves the current value unchanged but still returns true. A non-bool
        /// value makes the cast throw. For Id, a non-string value becomes null through the as cast.
        /// Names not listed here go to the base class.
        /// </summary>
        public override bool SetValueFast(string name, object value___UniqueName) {
            switch (name) {
                case "Id":
                case "id":
                    this.Id = value___UniqueName as string;
                    return true;
                case "_useBasicAuthentication":
                case "useBasicAuthentication":
                case "UseBasicAuthentication":
                    if (value___UniqueName != null)
                        this.useBasicAuthentication = (bool)value___UniqueName;
                    return true;
            }
            return base.SetValueFast(name, value___UniqueName);
        }


        public override bool GetValueFast(string name, out object accessResultValue___UniqueName) {
            // Assigns the out value before the switch so it is set on every path; names not listed
            // here go to the base class, which sets it again.
            accessResultValue___UniqueName = null;
            switch (name) {
                case "_useBasicAuthentication":
                case "useBasicAuthentication":
                case "UseBasicAuthentication":
                    accessResultValue___UniqueName = this.useBasicAuthentication;
                    return true;
                case "id":
                case "Id":
                    accessResultValue___UniqueName = this.Id;
                    return true;
            }
            return base.GetValueFast(name, out accessResultValue___UniqueName);
        }
        #endregion

        #region Generic Properties

        /// <summary>
        /// These private ORMField properties let the mapper reach the same backing fields as the
        /// public properties without exposing new public members.
        /// </summary>
        [ORMField]
        BasicHttpSecurityType securityModeField
        {
            get
            {
                return this._securityModeField;
            }
            set
            {
                this._securityModeField = value;
            }
        }

        [ORMField]
        bool useBasicAuthentication
        {
            get
            {
                return this._useBasicAuthentication;
            }
            set
            {
                this._useBasicAuthentication = value;
            }
        }


        [ORMField]
        WSMessageEncoding messageEncoding
        {
            get
            {
                return this._messageEncoding;
            }
            set
            {
                this._messageEncoding = value;
            }
        }

        #endregion
        
        /// <summary>
        /// Builds a new binding on each call. The size limits, receive timeout and name-table limit
        /// come from the base class, and the encoding comes from MesssageEncoding.
        /// </summary>
        public override Binding GetBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            binding.ReceiveTimeout = this.ReceiveTimeout;
            binding.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;
            binding.ReaderQuotas.MaxNameTableCharCount = this.MaxNameTableCharCount;
            binding.MessageEncoding = this.MesssageEncoding;

            // Reverses the constructor's mapping. For example, Transport with a Basic credential
            // is stored as Transport and true, and is rebuilt here as Transport with a Basic
            // credential.
            switch (_securityModeField)
            {
                case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.None:
                    binding.Security.Mode = BasicHttpSecurityMode.None;
                    break;
                case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Message:
                    binding.Security.Mode = BasicHttpSecurityMode.Message;
                    break;
                case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Transport:
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                    // ClientCredentialType is set only when the flag is true; otherwise the
                    // binding keeps its default credential type.
                    if (this.UseBasicAuthentication) { binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic; }
                    break;
                case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportCredentialOnly:
                    binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                    break;
                case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportWithMessageCredential:
                    binding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                    break;

                // A BasicHttpSecurityType value outside the five cases, such as one cast from an
                // undefined number, ends up here and throws.
                default:
                    throw new NotSupportedException($"not supported case '{this._securityModeField}'");
            }
            return binding;
        }
    }
}

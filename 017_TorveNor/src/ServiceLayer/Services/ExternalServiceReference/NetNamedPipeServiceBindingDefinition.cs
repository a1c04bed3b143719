/*
 * Holds the settings of a WCF named-pipe binding as an ORM-persisted, data-contract entity and
 * converts between it and NetNamedPipeBinding. The constructor that takes a binding passes the
 * binding's size limits to the base class and maps its security mode to the stored enum.
 * GetBinding does the reverse, building a binding from the stored values. SetValueFast and
 * GetValueFast give name-keyed access to the id and pass any other name to the base class.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    [ORMEntity("net_named_pipe_service_binding", OldName = "net_named_pipe_service_binding_definition")]
    [DataContract]
    public class NetNamedPipeServiceBindingDefinition : ServiceBindingDefinition, IDataAccessorSetFast
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        string id;
        
        /// <summary>
        /// Both "Id" and "id" write the same field. Because of the as cast, a non-string value
        /// stores null instead of throwing. Returning true tells the caller the name was handled
        /// here.
        /// </summary>
        public override bool SetValueFast(string name, object value___UniqueName)
        {
            switch (name)
            {
            case "Id":
                Id = value___UniqueName as string;
                return true;
            case "id":
                id = value___UniqueName as string;
                return true;
            }
            return base.SetValueFast(name, value___UniqueName);
        }
        public override bool GetValueFast(string name, out object accessResultValue___UniqueName)
        {
            // The out parameter must be assigned on every path. Names not matched below go to the
            // base implementation, which assigns it again.
            accessResultValue___UniqueName = null;
            switch (name)
            {
            case "id":
                accessResultValue___UniqueName = id;
                return true;
            case "Id":
                accessResultValue___UniqueName = Id;
                return true;
            }
            return base.GetValueFast(name, out accessResultValue___UniqueName);
        }
        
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
        /// Both the ORM-mapped private property and the public SecurityMode data member read and
        /// write this one field, so database loads and data-contract deserialization set the same
        /// value.
        /// </summary>
        NetNamedPipeSecurityType _securityModeField;
        [ORMField]
        NetNamedPipeSecurityType securityModeField {
            get {
                return this._securityModeField;
            }
            set {
                this._securityModeField = value;
            }
        }

        [WritableValue]
        [DataMember]
        public NetNamedPipeSecurityType SecurityMode
        {
            get { return this._securityModeField; }
            set { this._securityModeField = value; }
        }

        public NetNamedPipeServiceBindingDefinition() : base()
        {
        }

        /// <summary>
        /// Passing a null binding throws on the first member access in the base call. Only None and
        /// Transport are mapped, and any other mode value throws NotSupportedException.
        /// </summary>
        public NetNamedPipeServiceBindingDefinition(NetNamedPipeBinding binding)
            : base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
        {


            switch (binding.Security.Mode)
            {
                case NetNamedPipeSecurityMode.None:
                    this.securityModeField = NetNamedPipeSecurityType.None;
                    break;
                case NetNamedPipeSecurityMode.Transport:
                    this.securityModeField = NetNamedPipeSecurityType.Transport;
                    break;
                default:
                    throw new NotSupportedException(string.Format("security mode '{0}' is not supported", binding.Security.Mode));
            }

         }

        /// <summary>
        /// Each call returns a new binding. ReceiveTimeout comes from the inherited property, not
        /// from the binding given to the constructor.
        /// </summary>
        public override Binding GetBinding()
        {
            var nnpb = new NetNamedPipeBinding();

            nnpb.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
            nnpb.ReceiveTimeout = this.ReceiveTimeout;
            nnpb.ReaderQuotas.MaxArrayLength = this.MaxArrayLength;

            // A stored enum value other than None or Transport, such as an out-of-range cast,
            // throws instead of falling back to a default mode.
            switch (this.securityModeField)
            {
                case NetNamedPipeSecurityType.None:
                    nnpb.Security.Mode = NetNamedPipeSecurityMode.None;
                    break;
                case NetNamedPipeSecurityType.Transport:
                    nnpb.Security.Mode = NetNamedPipeSecurityMode.Transport;
                    break;
                default:
                    throw new NotSupportedException(string.Format("not supported case '{0}'", this.securityModeField));
            }

            return nnpb;
        }

    }



}

/*
 * Describes a WCF binding as serializable, editable settings and turns it back into a live
 * Binding. The abstract base holds the size, quota and timeout limits shared by every kind. Each
 * subclass adds its own security settings and can be built from an existing binding to capture
 * them. The KnownType list lets DataContract serialization restore the concrete subclass behind a
 * ServiceBindingDefinition reference. ExternalServiceHelper uses GetBinding for metadata and
 * client creation, and reads UseBasicAuthentication from the basic-HTTP kind.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	[KnownType(typeof(NetNamedPipeServiceBindingDefinition))]
	[KnownType(typeof(BasicHttpServiceBindingDefinition))]
	[KnownType(typeof(WSHttpServiceBindingDefinition))]
	[KnownType(typeof(NetTcpServiceBindingDefinition))]
	[Writable]
	public abstract class ServiceBindingDefinition
	{
		/// <summary>
		/// 1024 * 1000 gives 1,024,000 bytes as the largest received message; the two reader-quota
		/// limits default to 16384.
		/// </summary>
		private Int64 _maxReceivedMessageSize = 1024 * 1000; //1024K
		private int _maxArrayLength = 16384;
		private int _maxNameTableCharCount = 16384;
		private TimeSpan _receiveTimeout = new TimeSpan(0, 10, 0); //10 minutes

		protected ServiceBindingDefinition()
		{
		}
	
		/// <summary>
		/// Copies only the message size and array length. MaxNameTableCharCount and ReceiveTimeout
		/// keep their defaults, even when the definition is built from an existing binding.
		/// </summary>
		public ServiceBindingDefinition(Int64 maxReceivedMessageSize, int maxArrayLength)
		{
			this._maxReceivedMessageSize = maxReceivedMessageSize;
			this._maxArrayLength = maxArrayLength;
		}

		[DataMember]
		[WritableValue]
		public Int64 MaxReceivedMessageSize
		{
			get { return _maxReceivedMessageSize; }
			set { _maxReceivedMessageSize = value; }
		}

		[DataMember]
		[WritableValue]
		public int MaxArrayLength
		{
			get { return _maxArrayLength; }
			set { _maxArrayLength = value; }
		}

		[DataMember]
		[WritableValue]
		public int MaxNameTableCharCount
		{
			get { return _maxNameTableCharCount; }
			set { _maxNameTableCharCount = value; }
		}

		[DataMember]
		[WritableValue]
		public TimeSpan ReceiveTimeout
		{
			get { return _receiveTimeout; }
			set { _receiveTimeout = value; }
		}

		/// <summary>
		/// The BasicHttp and NetNamedPipe versions build a new binding on each call, so callers may
		/// change it without touching this definition.
		/// </summary>
		public abstract Binding GetBinding();

		/// <summary>
		/// Uses the runtime type name split at camel-case boundaries by
		/// StringUtils.SplitCamelCaseString, so the text follows the subclass name.
		/// </summary>
		public override string ToString()
		{
			return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}
	}

	[DataContract]
	[Writable]
	public class BasicHttpServiceBindingDefinition : ServiceBindingDefinition
	{
		private TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType _securityModeField;
		/// <summary>
		/// Read by ExternalServiceHelper.InvokeMethod to decide whether to put the caller's user
		/// name and password on the client, whatever the security mode. GetBinding applies it to
		/// the binding only in Transport mode.
		/// </summary>
		private bool _useBasicAuthentication;
		private WSMessageEncoding _messageEncoding;

		[DataMember]
		[WritableValue]
		public TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType SecurityMode
		{
			get { return _securityModeField; }
			set { _securityModeField = value; }
		}

		[DataMember]
		[WritableValue]
		public bool UseBasicAuthentication
		{
			get { return _useBasicAuthentication; }
			set { _useBasicAuthentication = value; }
		}

		[DataMember]
		[WritableValue]
		public WSMessageEncoding MesssageEncoding
		{
			get { return _messageEncoding; }
			set { _messageEncoding = value; }
		}
		public BasicHttpServiceBindingDefinition()
		{
		}

		/// <summary>
		/// Maps each BasicHttpSecurityMode to the matching BasicHttpSecurityType member and throws
		/// NotSupportedException for any other value. UseBasicAuthentication is captured only in
		/// Transport mode, where it is true when the transport credential type is Basic; in the
		/// other modes it stays false.
		/// </summary>
		public BasicHttpServiceBindingDefinition(BasicHttpBinding binding)
			: base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
		{
			switch (binding.Security.Mode)
			{
				case BasicHttpSecurityMode.None:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.None;
					break;
				case BasicHttpSecurityMode.Message:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Message;
					break;
				case BasicHttpSecurityMode.Transport:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Transport;
					UseBasicAuthentication = binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic;
					break;
				case BasicHttpSecurityMode.TransportCredentialOnly:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportCredentialOnly;
					break;
				case BasicHttpSecurityMode.TransportWithMessageCredential:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportWithMessageCredential;
					break;
				default:
					throw new NotSupportedException(String.Format("security mode '{0}' is not supported", binding.Security.Mode));
			}

			this._messageEncoding = binding.MessageEncoding;
		}

		/// <summary>
		/// Reverses the constructor. A definition built from a binding and converted back keeps its
		/// security mode, encoding, message size and array length, while the name table count and
		/// receive timeout come from this definition's values.
		/// </summary>
		public override Binding GetBinding()
		{
			BasicHttpBinding bind = new BasicHttpBinding();
			bind.MaxReceivedMessageSize = MaxReceivedMessageSize;
			bind.ReceiveTimeout = ReceiveTimeout;
			bind.ReaderQuotas.MaxArrayLength = MaxArrayLength;
			bind.ReaderQuotas.MaxNameTableCharCount = MaxNameTableCharCount;
			bind.MessageEncoding = MesssageEncoding;

			switch (_securityModeField)
			{
				case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.None:
					bind.Security.Mode = BasicHttpSecurityMode.None;
					break;
				case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Message:
					bind.Security.Mode = BasicHttpSecurityMode.Message;
					break;
				case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.Transport:
					bind.Security.Mode = BasicHttpSecurityMode.Transport;
					// Basic credentials are set only for Transport security; in the other modes
					// the client credential type keeps BasicHttpBinding's default.
					if (UseBasicAuthentication)
						bind.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
					break;
				case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportCredentialOnly:
					bind.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
					break;
				case TorveNor.ServiceLayer.Services.ServiceManagement.BasicHttpSecurityType.TransportWithMessageCredential:
					bind.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
					break;
				// Reached only for a value outside the named members, such as an undefined number
				// stored in the enum field.
				default:
					throw new NotSupportedException(String.Format("not supported case '{0}'", this._securityModeField));
			}

			return bind;
		}
	}

	[DataContract]
	[Writable]
	public class NetNamedPipeServiceBindingDefinition : ServiceBindingDefinition
	{
		private TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType _securityModeField;

		[DataMember]
		[WritableValue]
		public TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType SecurityMode
		{
			get { return _securityModeField; }
			set { _securityModeField = value; }
		}

		public NetNamedPipeServiceBindingDefinition()
		{
		}

		/// <summary>
		/// Only None and Transport are mapped, and any other mode throws NotSupportedException. The
		/// limits are copied through the base constructor, as for the basic-HTTP kind.
		/// </summary>
		public NetNamedPipeServiceBindingDefinition(NetNamedPipeBinding binding)
			: base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
		{

			switch (binding.Security.Mode)
			{
				case NetNamedPipeSecurityMode.None:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType.None;
					break;
				case NetNamedPipeSecurityMode.Transport:
					_securityModeField = TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType.Transport;
					break;
				default:
					throw new NotSupportedException(String.Format("security mode '{0}' is not supported", binding.Security.Mode));
			}
		}

		/// <summary>
		/// Applies the message size, the receive timeout and the reader-quota array length; only
		/// the array length of the reader quotas is set here.
		/// </summary>
		public override Binding GetBinding()
		{
			NetNamedPipeBinding bind = new NetNamedPipeBinding();
			bind.MaxReceivedMessageSize = MaxReceivedMessageSize;
			bind.ReceiveTimeout = ReceiveTimeout;
			bind.ReaderQuotas.MaxArrayLength = MaxArrayLength;

			switch (_securityModeField)
			{
				case TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType.None:
					bind.Security.Mode = NetNamedPipeSecurityMode.None;
					break;
				case TorveNor.ServiceLayer.Services.ServiceManagement.NetNamedPipeSecurityType.Transport:
					bind.Security.Mode = NetNamedPipeSecurityMode.Transport;
					break;
				default:
					throw new NotSupportedException(String.Format("not supported case '{0}'", this._securityModeField));
			}

			return bind;
		}
	}
}

/*
 * Stores a WS-HTTP WCF binding in a form that can be serialized and saved, and rebuilds a
 * WSHttpBinding from it. The constructor copies the message size limit and the array length quota
 * to the base class, maps the WCF security mode to SecurityType, and copies the message encoding.
 * GetBinding reverses this and also applies the base class's ReceiveTimeout. The security mapping
 * is one-to-one in both directions, and a value outside the four named modes throws
 * NotSupportedException.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	[Writable]
	public class WSHttpServiceBindingDefinition : ServiceBindingDefinition
	{
		private SecurityType _securityModeField;

		/// <summary>
		/// Backing store for MesssageEncoding; GetBinding copies it onto each new binding.
		/// </summary>
		private WSMessageEncoding _messageEncoding;

		[DataMember]
		[WritableValue]
		public SecurityType SecurityMode
		{
			get { return _securityModeField; }
			set { _securityModeField = value; }
		}

		[DataMember]
		[WritableValue]
		public WSMessageEncoding MesssageEncoding
		{
			get { return _messageEncoding; }
			set { _messageEncoding = value; }
		}

		/// <summary>
		/// Leaves every value at its default so the object can be created empty and then filled
		/// through its properties.
		/// </summary>
		public WSHttpServiceBindingDefinition()
		{
		}

		public WSHttpServiceBindingDefinition(WSHttpBinding binding)
			: base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
		{
			switch (binding.Security.Mode)
			{
				case System.ServiceModel.SecurityMode.None:
					_securityModeField = SecurityType.None;
					break;
				case System.ServiceModel.SecurityMode.Transport:
					_securityModeField = SecurityType.Transport;
					break;
				case System.ServiceModel.SecurityMode.Message:
					_securityModeField = SecurityType.Message;
					break;
				case System.ServiceModel.SecurityMode.TransportWithMessageCredential:
					_securityModeField = SecurityType.TransportWithMessageCredential;
					break;
				default:
					throw new NotSupportedException(string.Format("security mode '{0}' is not supported", binding.Security.Mode));
			}
			// Runs only after the security switch succeeds, so an unsupported mode throws before
			// the encoding is copied.
			MesssageEncoding = binding.MessageEncoding;
		}

		public override Binding GetBinding()
		{
			WSHttpBinding binding = new WSHttpBinding();
			binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
			binding.ReceiveTimeout = ReceiveTimeout;
			binding.ReaderQuotas.MaxArrayLength = MaxArrayLength;
			// The encoding is set before the security switch; if the switch throws, the partly
			// configured binding is dropped and never returned.
			binding.MessageEncoding = MesssageEncoding;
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
					throw new NotSupportedException(string.Format("not supported case '{0}'", _securityModeField));
			}

			return binding;
		}
	}

}

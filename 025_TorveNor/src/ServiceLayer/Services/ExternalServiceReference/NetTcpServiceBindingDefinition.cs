/*
 * Stores a net.tcp WCF binding in a form that can be serialized and saved, and turns it back into
 * a live NetTcpBinding. The NetTcpBinding constructor reads the message size limit, the array
 * length quota and the security mode from an existing binding. GetBinding goes the other way: it
 * builds a new NetTcpBinding from those values plus the ReceiveTimeout held by the base class.
 * SecurityType and the WCF SecurityMode are mapped case by case in both directions, so a value
 * outside the four named modes throws NotSupportedException.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	[Writable]
	public class NetTcpServiceBindingDefinition : ServiceBindingDefinition
	{
		/// <summary>
		/// Set by the binding constructor or the SecurityMode setter, and read only when GetBinding
		/// rebuilds the binding.
		/// </summary>
		private SecurityType _securityModeField;

		[DataMember]
		[WritableValue]
		public SecurityType SecurityMode
		{
			get { return _securityModeField; }
			set { _securityModeField = value; }
		}

		/// <summary>
		/// Leaves every value at its default so the object can be created empty and then filled
		/// through its properties.
		/// </summary>
		public NetTcpServiceBindingDefinition()
		{
		}

		public NetTcpServiceBindingDefinition(NetTcpBinding binding)
			: base(binding.MaxReceivedMessageSize, binding.ReaderQuotas.MaxArrayLength)
		{
			// Only the four WCF modes are mapped; any other value of binding.Security.Mode throws
			// before the object is finished.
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
		}

		public override Binding GetBinding()
		{
			NetTcpBinding binding = new NetTcpBinding();
			binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
			binding.ReceiveTimeout = ReceiveTimeout;
			binding.ReaderQuotas.MaxArrayLength = MaxArrayLength;

			// A SecurityType that is not one of the four named cases, such as an undefined numeric
			// value, reaches the default branch and throws instead of returning a binding.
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

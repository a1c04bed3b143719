// Stand-in for System.ServiceModel.NetNamedPipe (not served): the channel factory of the net.pipe transport;
// the served Message Framing stack does the framing, sessions and connection pooling.
namespace System.ServiceModel.Channels
{
	internal class NamedPipeChannelFactory<TChannel> : NetFramingTransportChannelFactory<TChannel>, IConnectionPoolSettings
	{
		// The pool settings of the .NET Framework's named pipe transport (its pipes have no lease timeout).
		private const string DefaultGroupName = "default";
		private const int DefaultMaxOutboundConnectionsPerEndpoint = 10;
		private static readonly TimeSpan DefaultIdleTimeout = TimeSpan.FromMinutes(2);
		private static readonly TimeSpan DefaultLeaseTimeout = TimeSpan.MaxValue;

		/// <summary>
		/// The pool group name, idle timeout and outbound connection limit are fixed defaults here,
		/// whereas WCF's named pipe factory takes them from the binding element's
		/// ConnectionPoolSettings, so values set there have no effect in this stub.
		/// </summary>
		public NamedPipeChannelFactory(NamedPipeTransportBindingElement bindingElement, BindingContext context)
			: base(bindingElement, context, DefaultGroupName, DefaultIdleTimeout, DefaultMaxOutboundConnectionsPerEndpoint)
		{
		}

		public override string Scheme
		{
			get { return "net.pipe"; }
		}

		public override IConnectionInitiator GetConnectionInitiator()
		{
			return new NamedPipeConnectionInitiator(ConnectionBufferSize);
		}

		protected override string GetConnectionPoolKey(EndpointAddress address, Uri via)
		{
			return NamedPipeConnectionInitiator.GetPipeName(via);
		}

		T IConnectionPoolSettings.GetConnectionPoolSetting<T>(string settingName)
		{
			if (typeof(T) == typeof(TimeSpan))
			{
				if (settingName == "LeaseTimeout")
					return (T)(object)DefaultLeaseTimeout;
				if (settingName == "IdleTimeout")
					return (T)(object)IdleTimeout;
			}
			else if (typeof(T) == typeof(int))
			{
				if (settingName == "MaxOutboundConnectionsPerEndpoint")
					return (T)(object)MaxOutboundConnectionsPerEndpoint;
			}
			else if (typeof(T) == typeof(string))
			{
				if (settingName == "ConnectionPoolGroupName")
					return (T)(object)ConnectionPoolGroupName;
			}
			return default(T);
		}

		bool IConnectionPoolSettings.IsCompatible(IConnectionPoolSettings other)
		{
			return other is NamedPipeChannelFactory<TChannel> factory
				&& factory.ConnectionPoolGroupName == ConnectionPoolGroupName
				&& factory.IdleTimeout == IdleTimeout
				&& factory.MaxOutboundConnectionsPerEndpoint == MaxOutboundConnectionsPerEndpoint;
		}
	}
}

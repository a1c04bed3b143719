// Stand-in for System.ServiceModel.NetNamedPipe (not served): the net.pipe transport, a connection-oriented
// transport of the served Message Framing stack whose connections are named pipes.
namespace System.ServiceModel.Channels
{
	public class NamedPipeTransportBindingElement : ConnectionOrientedTransportBindingElement
	{
		public NamedPipeTransportBindingElement()
		{
		}

		protected NamedPipeTransportBindingElement(NamedPipeTransportBindingElement elementToBeCloned)
			: base(elementToBeCloned)
		{
		}

		public override string Scheme
		{
			get { return "net.pipe"; }
		}

		public override BindingElement Clone()
		{
			return new NamedPipeTransportBindingElement(this);
		}

		public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			if (!CanBuildChannelFactory<TChannel>(context))
				throw new ArgumentException(string.Format("The net.pipe transport does not support the channel type {0}.", typeof(TChannel)), "TChannel");

			return new NamedPipeChannelFactory<TChannel>(this, context);
		}
	}
}

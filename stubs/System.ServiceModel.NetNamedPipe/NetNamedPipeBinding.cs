// Stand-in for System.ServiceModel.NetNamedPipe (not served): a binding for binary SOAP messages over a
// local named pipe (net.pipe), made of the served WCF client's binary encoding, the Windows stream security
// of the Message Framing stack (Transport mode) and a named pipe transport on that stack.
using System.ServiceModel.Channels;
using System.Xml;

namespace System.ServiceModel
{
	public class NetNamedPipeBinding : Binding
	{
		private readonly BinaryMessageEncodingBindingElement encoding = new BinaryMessageEncodingBindingElement();
		private readonly NamedPipeTransportBindingElement namedPipe = new NamedPipeTransportBindingElement();

		public NetNamedPipeBinding()
		{
			Security = new NetNamedPipeSecurity();
		}

		public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode)
			: this()
		{
			Security.Mode = securityMode;
		}

		public NetNamedPipeSecurity Security { get; set; }

		public long MaxReceivedMessageSize
		{
			get { return namedPipe.MaxReceivedMessageSize; }
			set { namedPipe.MaxReceivedMessageSize = value; }
		}

		public XmlDictionaryReaderQuotas ReaderQuotas
		{
			get { return encoding.ReaderQuotas; }
			set { value.CopyTo(encoding.ReaderQuotas); }
		}

		public override string Scheme
		{
			get { return namedPipe.Scheme; }
		}

		public override BindingElementCollection CreateBindingElements()
		{
			BindingElementCollection elements = new BindingElementCollection();
			elements.Add(encoding);
			if (Security.Mode == NetNamedPipeSecurityMode.Transport)
				elements.Add(new WindowsStreamSecurityBindingElement());
			elements.Add(namedPipe);
			return elements;
		}
	}
}

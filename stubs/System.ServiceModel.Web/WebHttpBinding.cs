// Stand-in for the .NET Framework's System.ServiceModel.Web (not served for .NET): a binding for plain
// (SOAP-less) XML over HTTP or HTTPS, made of the served WCF client's encoding and transport elements.
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;

namespace System.ServiceModel
{
	public class WebHttpBinding : Binding
	{
		private readonly TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement(MessageVersion.None, Encoding.UTF8);
		private readonly HttpTransportBindingElement http = new HttpTransportBindingElement { ManualAddressing = true };
		private readonly HttpsTransportBindingElement https = new HttpsTransportBindingElement { ManualAddressing = true };

		public WebHttpBinding()
		{
			Security = new WebHttpSecurity();
		}

		public WebHttpBinding(WebHttpSecurityMode securityMode)
			: this()
		{
			Security.Mode = securityMode;
		}

		public WebHttpSecurity Security { get; set; }

		// Lets a service answer script calls from other domains; the client side sends the same requests.
		public bool CrossDomainScriptAccessEnabled { get; set; }

		public long MaxReceivedMessageSize
		{
			get { return http.MaxReceivedMessageSize; }
			set
			{
				http.MaxReceivedMessageSize = value;
				https.MaxReceivedMessageSize = value;
			}
		}

		public long MaxBufferPoolSize
		{
			get { return http.MaxBufferPoolSize; }
			set
			{
				http.MaxBufferPoolSize = value;
				https.MaxBufferPoolSize = value;
			}
		}

		public TransferMode TransferMode
		{
			get { return http.TransferMode; }
			set
			{
				http.TransferMode = value;
				https.TransferMode = value;
			}
		}

		public XmlDictionaryReaderQuotas ReaderQuotas
		{
			get { return encoding.ReaderQuotas; }
			set { value.CopyTo(encoding.ReaderQuotas); }
		}

		public Encoding WriteEncoding
		{
			get { return encoding.WriteEncoding; }
			set { encoding.WriteEncoding = value; }
		}

		public override string Scheme
		{
			get { return Security.Mode == WebHttpSecurityMode.Transport ? "https" : "http"; }
		}

		public override BindingElementCollection CreateBindingElements()
		{
			BindingElementCollection elements = new BindingElementCollection();
			elements.Add(encoding);
			if (Security.Mode == WebHttpSecurityMode.Transport)
				elements.Add(https);
			else
			{
				http.AuthenticationScheme = Security.Mode == WebHttpSecurityMode.TransportCredentialOnly
					? System.Net.AuthenticationSchemes.Basic
					: System.Net.AuthenticationSchemes.Anonymous;
				elements.Add(http);
			}
			return elements;
		}
	}
}

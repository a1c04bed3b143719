// Stand-in for Microsoft.Exchange.WebServices (not served): finds a mailbox's EWS URL with the
// Outlook ("POX") autodiscover service of its domain: https://domain/autodiscover/autodiscover.xml,
// then https://autodiscover.domain/...; a redirection is followed only where the caller's callback
// accepts its URL.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Microsoft.Exchange.WebServices.Data;

namespace Microsoft.Exchange.WebServices.Autodiscover
{
	public class AutodiscoverService
	{
		private static readonly XNamespace REQUEST = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
		private const string RESPONSE_SCHEMA = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
		private const int MAX_REDIRECTIONS = 10;

		private readonly ExchangeService service;

		public AutodiscoverService(ExchangeService service)
		{
			this.service = service;
		}

		internal Uri GetEwsUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrl)
		{
			int at = emailAddress == null ? -1 : emailAddress.LastIndexOf('@');
			if (at < 0)
			{
				throw new ServiceLocalException("'" + emailAddress + "' is not an e-mail address.");
			}
			string domain = emailAddress.Substring(at + 1);
			Exception last = null;
			// Only these two POX addresses are tried; the library also looks up a service
			// connection point, an unencrypted redirect lookup on the autodiscover host and a DNS
			// SRV record, and it tries the SOAP service as well.
			foreach (string candidate in new[] { "https://" + domain + "/autodiscover/autodiscover.xml", "https://autodiscover." + domain + "/autodiscover/autodiscover.xml" })
			{
				try
				{
					Uri url = TryUrl(new Uri(candidate), emailAddress, validateRedirectionUrl, 0);
					if (url != null)
					{
						return url;
					}
				}
				catch (Exception e)
				{
					last = e;
				}
			}
			// The library reports a failed lookup with AutodiscoverLocalException rather than
			// ServiceRequestException.
			throw new ServiceRequestException("Autodiscover found no EWS URL for " + emailAddress + (last == null ? "." : ": " + last.Message));
		}

		private Uri TryUrl(Uri url, string emailAddress, AutodiscoverRedirectionUrlValidationCallback validate, int redirections)
		{
			if (redirections > MAX_REDIRECTIONS)
			{
				return null;
			}
			XDocument request = new XDocument(new XElement(REQUEST + "Autodiscover",
				new XElement(REQUEST + "Request", new XElement(REQUEST + "EMailAddress", emailAddress), new XElement(REQUEST + "AcceptableResponseSchema", RESPONSE_SCHEMA))));
			using (HttpClient client = service.CreateClient(false))
			using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(request.ToString(), Encoding.UTF8, "text/xml") })
			{
				if (service.Credentials != null)
				{
					service.Credentials.PrepareRequest(message);
				}
				using (HttpResponseMessage response = client.SendAsync(message).GetAwaiter().GetResult())
				{
					if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
					{
						Uri target = new Uri(url, response.Headers.Location);
						return validate != null && validate(target.ToString()) ? TryUrl(target, emailAddress, validate, redirections + 1) : null;
					}
					if (!response.IsSuccessStatusCode)
					{
						return null;
					}
					XDocument answer = XDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
					XElement ews = answer.Descendants().FirstOrDefault(e => e.Name.LocalName == "EwsUrl");
					if (ews != null)
					{
						return new Uri(ews.Value);
					}
					XElement redirect = answer.Descendants().FirstOrDefault(e => e.Name.LocalName == "RedirectUrl");
					if (redirect != null && validate != null && validate(redirect.Value))
					{
						return TryUrl(new Uri(redirect.Value), emailAddress, validate, redirections + 1);
					}
					XElement redirectAddress = answer.Descendants().FirstOrDefault(e => e.Name.LocalName == "RedirectAddr");
					return redirectAddress == null ? null : TryUrl(url, redirectAddress.Value, validate, redirections + 1);
				}
			}
		}
	}
}

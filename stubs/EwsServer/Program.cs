// Stand-in server: an EWS endpoint at http://127.0.0.1:PORT/EWS/Exchange.asmx (usage: EwsServer [port] [user password]).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Linq;
using System.Xml.Linq;

namespace EwsServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8025;
			string expected = args.Length > 2 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2])) : null;
			Mailbox mailbox = new Mailbox();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/EWS/");
			listener.Start();
			Console.WriteLine("EWS listening on http://127.0.0.1:" + port + "/EWS/Exchange.asmx");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Serve(context, mailbox, expected));
			}
		}

		/// <summary>
		/// Without the configured user's Basic credentials the answer is 401 with a Basic challenge;
		/// otherwise the SOAP request's body operation is answered in a SOAP envelope.
		/// </summary>
		private static void Serve(HttpListenerContext context, Mailbox mailbox, string expected)
		{
			try
			{
				string authorization = context.Request.Headers["Authorization"];
				// With no user configured every request is served, and only Basic is checked.
				// Exchange always requires authentication.
				if (expected != null && authorization != "Basic " + expected)
				{
					context.Response.StatusCode = 401;
					context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
					context.Response.Close();
					return;
				}
				XDocument request;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					request = XDocument.Parse(reader.ReadToEnd());
				// The SOAP header is ignored, and the reply carries no header. Exchange puts
				// ServerVersionInfo in the header of its responses.
				XElement operation = request.Root.Element(Mailbox.Soap + "Body").Elements().First();
				XElement answer;
				lock (mailbox)
					answer = mailbox.Handle(operation);
				byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Mailbox.Soap + "Envelope",
					new XAttribute(XNamespace.Xmlns + "soap", Mailbox.Soap), new XAttribute(XNamespace.Xmlns + "m", Mailbox.M), new XAttribute(XNamespace.Xmlns + "t", Mailbox.T),
					new XElement(Mailbox.Soap + "Body", answer))).ToString(SaveOptions.DisableFormatting));
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
		}
	}
}

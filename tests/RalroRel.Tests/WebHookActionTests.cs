using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TorveNor.Design.WebHooks;
using TorveNor.ServiceLayer.Services.ContextData;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class WebHookActionTests
	{
		private readonly ServerFixture server;

		public WebHookActionTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A fired web hook action posts with the headers it is configured with.
		/// </summary>
		[Fact]
		public void AFiredWebHookSendsItsHeaders()
		{
			Assert.Null(server.Failure);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(url);
				listener.Start();
				Task<string> received = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					context.Response.Close();
					return context.Request.Headers["X-Hook-Token"];
				});
				WebHookAction action = new WebHookAction { Url = url, WebhookRequestType = RequestType.Post, Headers = new[] { new HttpDataPair("X-Hook-Token", "abc") } };

				Assert.True(action.Run(new DataPair[0]));
				Assert.True(received.Wait(10000));
				Assert.Equal("abc", received.Result);
			}
		}
	}
}

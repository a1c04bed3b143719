// Stand-in server: the Okta management API at http://127.0.0.1:PORT/api/v1 (usage: OktaApiServer [port] [api token]).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace OktaApiServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8026;
			string token = args.Length > 1 ? args[1] : null;
			Directory directory = new Directory("http://127.0.0.1:" + port);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/v1/");
			listener.Start();
			Console.WriteLine("Okta API listening on http://127.0.0.1:" + port + "/api/v1");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Serve(context, directory, token));
			}
		}

		/// <summary>
		/// A request without the API token ("SSWS token") is refused with E0000011; others are
		/// answered by the directory with their status, JSON body and paging link.
		/// </summary>
		private static void Serve(HttpListenerContext context, Directory directory, string token)
		{
			try
			{
				Answer answer;
				// When no token is given on the command line, every request is served without a
				// check, whereas Okta refuses any call that lacks a valid API token.
				if (token != null && context.Request.Headers["Authorization"] != "SSWS " + token)
				{
					answer = Answer.Error(401, "E0000011", "Invalid token provided");
				}
				else
				{
					JsonNode body = null;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						string text = reader.ReadToEnd();
						if (!string.IsNullOrWhiteSpace(text))
							body = JsonNode.Parse(text);
					}
					lock (directory)
						answer = directory.Handle(context.Request.HttpMethod, context.Request.Url, body);
				}
				context.Response.StatusCode = answer.Status;
				if (answer.Next != null)
					context.Response.AddHeader("Link", "<" + answer.Next + ">; rel=\"next\"");
				if (answer.Body != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(answer.Body.ToJsonString());
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				// A failure while serving gives a bare 500 with no body, unlike Okta, which
				// answers errors with a JSON error object.
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
		}
	}
}

// Stand-in server: a DocumentDB gateway at http://127.0.0.1:PORT/ (usage: CosmosServer [port] [master key] [database/collection ...]).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace CosmosServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8081;
			byte[] key = args.Length > 1 ? Convert.FromBase64String(args[1]) : null;
			Account account = new Account("http://127.0.0.1:" + port + "/");
			foreach (string collection in args.Skip(2))
				account.AddCollection(collection.Split('/')[0], collection.Split('/')[1]);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("DocumentDB gateway listening on http://127.0.0.1:" + port + "/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(_ => Serve(context, account, key));
			}
		}

		private static void Serve(HttpListenerContext context, Account account, byte[] key)
		{
			try
			{
				HttpListenerRequest request = context.Request;
				string[] segments = request.Url.AbsolutePath.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
				Reply reply;
				// With no key given, every request is served; the Cosmos DB service always
				// requires a valid authorization token.
				if (key != null && !Authorized(request, segments, key))
				{
					reply = Reply.Error(401, "Unauthorized", "The input authorization token can't serve the request.");
				}
				else
				{
					string body;
					using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
					lock (account)
						reply = account.Handle(request.HttpMethod, segments, request.Headers, body);
				}
				context.Response.StatusCode = reply.Status;
				foreach (KeyValuePair<string, string> header in reply.Headers)
					context.Response.AddHeader(header.Key, header.Value);
				if (reply.Body != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(reply.Body.ToJsonString());
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
		}

		/// <summary>
		/// A master key token ("type=master&amp;ver=1.0&amp;sig=..."): the HMAC-SHA256 with the key of
		/// "verb\nresource type\nresource link\ndate\n\n" (verb, type and date in lower case; the
		/// link is the path of the resource, a feed's owner for a feed).
		/// </summary>
		private static bool Authorized(HttpListenerRequest request, string[] segments, byte[] key)
		{
			string token = HttpUtility.UrlDecode(request.Headers["authorization"] ?? string.Empty);
			string signature = token.Split('&').Where(p => p.StartsWith("sig=")).Select(p => p.Substring(4)).FirstOrDefault();
			// Only master key tokens pass here. Cosmos DB also accepts resource tokens
			// (type=resource).
			if (!token.StartsWith("type=master") || signature == null)
				return false;
			string type = segments.Length == 0 ? string.Empty : segments.Length % 2 == 0 ? segments[segments.Length - 2] : segments[segments.Length - 1];
			string[] owner = segments.Length % 2 == 0 ? segments : segments.Take(segments.Length - 1).ToArray();
			// A request by resource ids signs the id of the resource (or the feed's owner) alone, in
			// lower case; one by names signs the whole path.
			string[] links = { string.Join("/", owner), owner.Length == 0 ? string.Empty : owner[owner.Length - 1].ToLowerInvariant() };
			// The date is only signed and never compared with the clock. The service also rejects
			// a token whose date is too far from its own time.
			string date = request.Headers["x-ms-date"] ?? request.Headers["date"] ?? string.Empty;
			// Both link forms are tried for every request, so a signature over either form passes.
			// The service expects the one form that matches how the request addresses the
			// resource.
			using (HMACSHA256 hmac = new HMACSHA256(key))
				return links.Any(link => Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(
					request.HttpMethod.ToLowerInvariant() + "\n" + type.ToLowerInvariant() + "\n" + link + "\n" + date.ToLowerInvariant() + "\n\n"))) == signature);
		}
	}

	public class Reply
	{
		public int Status = 200;
		public JsonNode Body;
		public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static Reply Error(int status, string code, string message)
		{
			return new Reply { Status = status, Body = new JsonObject { ["code"] = code, ["message"] = message } };
		}
	}
}

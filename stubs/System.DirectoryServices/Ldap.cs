// Stand-in for System.DirectoryServices: ADsPaths ("LDAP://server[:port]/DN", "LDAP://server") and the
// LDAP connection, bind and base reads that the entries and searches share.
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Text;

namespace System.DirectoryServices
{
	internal static class Ldap
	{
		/// <summary>
		/// Splits an ADsPath into its server and DN; a path without a server (a bare DN) has none.
		/// </summary>
		internal static void Parse(string path, out string server, out string dn)
		{
			string rest = path ?? string.Empty;
			if (rest.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
				rest = rest.Substring(7);
			else if (rest.StartsWith("GC://", StringComparison.OrdinalIgnoreCase))
				rest = rest.Substring(5);
			int slash = rest.IndexOf('/');
			if (slash >= 0)
			{
				server = rest.Substring(0, slash);
				dn = rest.Substring(slash + 1);
			}
			else if (rest.Contains('='))
			{
				server = null;
				dn = rest;
			}
			else
			{
				server = rest;
				dn = null;
			}
			if (string.IsNullOrEmpty(server)) server = null;
			if (string.IsNullOrEmpty(dn)) dn = null;
		}

		internal static string MakePath(string server, string dn)
		{
			return "LDAP://" + (server == null ? string.Empty : server + "/") + dn;
		}

		/// <summary>
		/// A bound connection: simple bind with the user name and password, anonymous without them.
		/// A path without a server has none to bind to (as with no domain to locate).
		/// </summary>
		internal static LdapConnection Connect(string server, string username, string password)
		{
			if (server == null)
				throw new DirectoryServicesCOMException("The server is not operational: the path names no server and no domain can be located.");
			LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(server));
			connection.SessionOptions.ProtocolVersion = 3;
			try
			{
				if (string.IsNullOrEmpty(username))
				{
					connection.AuthType = AuthType.Anonymous;
					connection.Bind();
				}
				else
				{
					connection.AuthType = AuthType.Basic;
					connection.Bind(new NetworkCredential(username, password));
				}
			}
			catch (LdapException e)
			{
				connection.Dispose();
				throw new DirectoryServicesCOMException(e.Message, e);
			}
			return connection;
		}

		/// <summary>The server's default naming context (its first naming context when it has no default).</summary>
		internal static string RootDn(LdapConnection connection)
		{
			SearchResponse root = (SearchResponse)Send(connection, new SearchRequest(string.Empty, "(objectClass=*)", Protocols.SearchScope.Base, "defaultNamingContext", "namingContexts"));
			SearchResultEntry entry = root.Entries.Cast<SearchResultEntry>().FirstOrDefault();
			string dn = entry == null ? null : First(entry, "defaultNamingContext") ?? First(entry, "namingContexts");
			if (dn == null)
				throw new DirectoryServicesCOMException("The server names no naming context.");
			return dn;
		}

		private static string First(SearchResultEntry entry, string name)
		{
			DirectoryAttribute attribute = entry.Attributes.Contains(name) ? entry.Attributes[name] : null;
			return attribute == null || attribute.Count == 0 ? null : (string)attribute.GetValues(typeof(string))[0];
		}

		internal static DirectoryResponse Send(LdapConnection connection, DirectoryRequest request)
		{
			try
			{
				return connection.SendRequest(request);
			}
			catch (DirectoryOperationException e)
			{
				throw new DirectoryServicesCOMException(e.Message, e);
			}
			catch (LdapException e)
			{
				throw new DirectoryServicesCOMException(e.Message, e);
			}
		}

		/// <summary>
		/// An attribute's values as ADSI gives them: text, or bytes where the value is not UTF-8
		/// text (GUIDs, SIDs, passwords).
		/// </summary>
		internal static object[] Values(DirectoryAttribute attribute)
		{
			UTF8Encoding strict = new UTF8Encoding(false, true);
			object[] raw = attribute.GetValues(typeof(byte[]));
			return raw.Select(v =>
			{
				byte[] bytes = (byte[])v;
				try
				{
					string text = strict.GetString(bytes);
					return text.Any(c => char.IsControl(c) && c != '\r' && c != '\n' && c != '\t') ? (object)bytes : text;
				}
				catch (ArgumentException)
				{
					return bytes;
				}
			}).ToArray();
		}
	}

	/// <summary>
	/// A directory call that failed, with the server's message.
	/// </summary>
	public class DirectoryServicesCOMException : Runtime.InteropServices.COMException
	{
		public DirectoryServicesCOMException()
		{
		}

		public DirectoryServicesCOMException(string message) : base(message)
		{
		}

		public DirectoryServicesCOMException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public enum SearchScope
	{
		Base = 0,
		OneLevel = 1,
		Subtree = 2
	}

	[Flags]
	public enum AuthenticationTypes
	{
		None = 0,
		Secure = 1,
		Encryption = 2,
		SecureSocketsLayer = 2,
		ReadonlyServer = 4,
		Anonymous = 16,
		FastBind = 32,
		Signing = 64,
		Sealing = 128,
		Delegation = 256,
		ServerBind = 512
	}
}

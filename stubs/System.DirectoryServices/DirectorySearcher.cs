// Stand-in for System.DirectoryServices: a search under an entry (filter, scope, properties to load,
// paging) and its results, named by ADsPath with their properties in lower case, as ADSI gives them.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices.Protocols;
using System.Linq;

namespace System.DirectoryServices
{
	public class DirectorySearcher : IDisposable
	{
		public DirectorySearcher() : this(null)
		{
		}

		public DirectorySearcher(DirectoryEntry searchRoot)
		{
			SearchRoot = searchRoot;
			Filter = "(objectClass=*)";
			SearchScope = SearchScope.Subtree;
			PropertiesToLoad = new StringCollection();
		}

		public DirectoryEntry SearchRoot { get; set; }

		public string Filter { get; set; }

		public SearchScope SearchScope { get; set; }

		public StringCollection PropertiesToLoad { get; private set; }

		/// <summary>Results asked for in pages of this size (0: all in one answer).</summary>
		public int PageSize { get; set; }

		/// <summary>The most results returned (0: the server's limit).</summary>
		public int SizeLimit { get; set; }

		/// <summary>
		/// Stored but never put on the request here, where the framework sends ServerTimeLimit to
		/// the server and stops waiting after ClientTimeout.
		/// </summary>
		public TimeSpan ServerTimeLimit { get; set; }

		public TimeSpan ClientTimeout { get; set; }

		public SearchResult FindOne()
		{
			return Search(1).FirstOrDefault();
		}

		public SearchResultCollection FindAll()
		{
			// Every page is read before this returns; the framework's FindAll reads the results as
			// they are enumerated.
			return new SearchResultCollection(Search(SizeLimit));
		}

		private List<SearchResult> Search(int sizeLimit)
		{
			// The framework takes a null root as the root of the current domain; here a searcher
			// without a SearchRoot always throws.
			if (SearchRoot == null)
				throw new DirectoryServicesCOMException("The search has no root: the current domain cannot be located.");
			List<SearchResult> results = new List<SearchResult>();
			using (LdapConnection connection = SearchRoot.Connect())
			{
				string[] attributes = PropertiesToLoad.Count == 0 ? null : PropertiesToLoad.Cast<string>().Where(p => !string.Equals(p, "adspath", StringComparison.OrdinalIgnoreCase)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
				SearchRequest request = new SearchRequest(SearchRoot.Dn, Filter, (Protocols.SearchScope)(int)SearchScope, attributes);
				if (sizeLimit > 0) request.SizeLimit = sizeLimit;
				PageResultRequestControl paging = null;
				if (PageSize > 0 && sizeLimit != 1)
				{
					paging = new PageResultRequestControl(PageSize);
					request.Controls.Add(paging);
				}
				while (true)
				{
					SearchResponse response;
					try
					{
						response = (SearchResponse)connection.SendRequest(request);
					}
					catch (DirectoryOperationException e) when (e.Response is SearchResponse partial && e.Response.ResultCode == ResultCode.SizeLimitExceeded)
					{
						response = partial;
					}
					catch (DirectoryOperationException e)
					{
						throw new DirectoryServicesCOMException(e.Message, e);
					}
					catch (LdapException e)
					{
						throw new DirectoryServicesCOMException(e.Message, e);
					}
					foreach (SearchResultEntry entry in response.Entries)
						results.Add(new SearchResult(SearchRoot, entry));
					PageResultResponseControl page = response.Controls.OfType<PageResultResponseControl>().FirstOrDefault();
					if (paging == null || page == null || page.Cookie == null || page.Cookie.Length == 0)
						break;
					paging.Cookie = page.Cookie;
				}
			}
			return results;
		}

		public void Dispose()
		{
		}
	}

	public class SearchResult
	{
		private readonly DirectoryEntry root;

		internal SearchResult(DirectoryEntry root, SearchResultEntry entry)
		{
			this.root = root;
			Path = Ldap.MakePath(root.Server, entry.DistinguishedName);
			Properties = new ResultPropertyCollection();
			foreach (DirectoryAttribute attribute in entry.Attributes.Values)
				Properties.Set(attribute.Name.ToLowerInvariant(), Ldap.Values(attribute));
			Properties.Set("adspath", new object[] { Path });
		}

		public string Path { get; private set; }

		public ResultPropertyCollection Properties { get; private set; }

		public DirectoryEntry GetDirectoryEntry()
		{
			return new DirectoryEntry(Path, root.Username, root.Password, root.AuthenticationType);
		}
	}

	public class SearchResultCollection : IEnumerable<SearchResult>, IDisposable
	{
		private readonly List<SearchResult> results;

		internal SearchResultCollection(List<SearchResult> results)
		{
			this.results = results;
		}

		public int Count => results.Count;

		public SearchResult this[int index] => results[index];

		public IEnumerator<SearchResult> GetEnumerator() => results.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => results.GetEnumerator();

		/// <summary>
		/// Empty, since the results are already in a list; the framework's Dispose frees the
		/// unmanaged search handle the results were read through.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>A result's properties by lower-case name (looked up in any case).</summary>
	public class ResultPropertyCollection : IEnumerable
	{
		private readonly Dictionary<string, ResultPropertyValueCollection> values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

		internal void Set(string name, object[] propertyValues)
		{
			values[name] = new ResultPropertyValueCollection(propertyValues);
		}

		public ResultPropertyValueCollection this[string name]
		{
			get { return values.TryGetValue(name, out ResultPropertyValueCollection found) ? found : new ResultPropertyValueCollection(new object[0]); }
		}

		public bool Contains(string propertyName) => values.ContainsKey(propertyName);

		public ICollection PropertyNames => values.Keys.ToList();

		public ICollection Values => values.Values.ToList();

		public int Count => values.Count;

		public IEnumerator GetEnumerator() => values.Values.GetEnumerator();
	}

	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(object[] values)
		{
			InnerList.AddRange(values);
		}

		public object this[int index] => InnerList[index];

		public bool Contains(object value) => InnerList.Contains(value);
	}
}

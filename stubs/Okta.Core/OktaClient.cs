// Stand-in for Okta.Core (not served): the entry point; it holds the organisation's URL and API token and
// makes the clients of users, groups and memberships.
using System;
using Okta.Core.Clients;
using Okta.Core.Models;

namespace Okta.Core
{
	public class OktaClient
	{
		private readonly ApiConnection connection;

		public OktaClient(string apiToken, Uri baseUri)
		{
			connection = new ApiConnection(apiToken, baseUri);
		}

		public UsersClient GetUsersClient()
		{
			return new UsersClient(connection);
		}

		public GroupsClient GetGroupsClient()
		{
			return new GroupsClient(connection);
		}

		public GroupUsersClient GetGroupUsersClient(Group group)
		{
			return new GroupUsersClient(connection, group);
		}

		public UserGroupsClient GetUserGroupsClient(User user)
		{
			return new UserGroupsClient(connection, user);
		}
	}

	/// <summary>
	/// One page of a list and the link to the next page (null on the last).
	/// </summary>
	public class PagedResults<T>
	{
		public PagedResults(T[] results, Uri nextPage)
		{
			Results = results;
			NextPage = nextPage;
		}

		public T[] Results { get; private set; }

		public Uri NextPage { get; private set; }

		public bool IsLastPage
		{
			get { return NextPage == null; }
		}
	}

	public enum SearchType
	{
		/// <summary>The "filter" parameter (an expression such as status eq "ACTIVE").</summary>
		Filter,
		/// <summary>The "search" parameter.</summary>
		ElasticSearch,
		/// <summary>The "q" parameter (a name or email prefix).</summary>
		Query
	}

	/// <summary>
	/// Builds a filter expression of the API, e.g. status eq "DEPROVISIONED".
	/// </summary>
	public class FilterBuilder
	{
		private readonly System.Text.StringBuilder expression = new System.Text.StringBuilder();

		public FilterBuilder Where(FilterField field)
		{
			if (expression.Length > 0)
			{
				expression.Append(" and ");
			}
			expression.Append(field.Name);
			return this;
		}

		public FilterBuilder EqualTo(string value)
		{
			expression.Append(" eq \"").Append((value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
			return this;
		}

		public override string ToString()
		{
			return expression.ToString();
		}
	}

	public class FilterField
	{
		public FilterField(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

namespace Okta.Core.Filters
{
	public static class User
	{
		public static readonly FilterField Status = new FilterField("status");
		public static readonly FilterField Id = new FilterField("id");
		public static readonly FilterField LastUpdated = new FilterField("lastUpdated");
	}
}

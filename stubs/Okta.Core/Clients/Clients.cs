// Stand-in for Okta.Core (not served): the users, groups and membership clients over /api/v1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Okta.Core.Models;

namespace Okta.Core.Clients
{
	public class UsersClient : ApiClient<User>
	{
		internal UsersClient(ApiConnection connection) : base(connection, "/api/v1/users")
		{
		}

		public User Get(string id)
		{
			return Connection.Send<User>(HttpMethod.Get, UserUri(id, null), null);
		}

		/// <summary>
		/// The API takes a login name where it takes a user id.
		/// </summary>
		public User GetByUsername(string login)
		{
			return Get(login);
		}

		/// <summary>
		/// Creates the user (profile and credentials), activated or staged.
		/// </summary>
		public User Add(User user, bool activate = true)
		{
			return Connection.Send<User>(HttpMethod.Post, Connection.Resolve(ResourcePath + "?activate=" + (activate ? "true" : "false")), new { profile = user.Profile, credentials = user.Credentials });
		}

		/// <summary>
		/// Replaces the user's profile (and credentials when given).
		/// </summary>
		public User Update(User user)
		{
			return Connection.Send<User>(HttpMethod.Put, UserUri(user.Id, null), new { profile = user.Profile, credentials = user.Credentials });
		}

		/// <summary>
		/// Activates the user; without the e-mail the activation link is returned.
		/// </summary>
		public Uri Activate(string id, bool sendEmail = true)
		{
			JObject result = Lifecycle(id, "activate?sendEmail=" + (sendEmail ? "true" : "false"));
			string link = result == null ? null : (string)result["activationUrl"];
			return string.IsNullOrEmpty(link) ? null : new Uri(link);
		}

		public void Deactivate(string id)
		{
			Lifecycle(id, "deactivate");
		}

		public void Suspend(string id)
		{
			Lifecycle(id, "suspend");
		}

		public void Unsuspend(string id)
		{
			Lifecycle(id, "unsuspend");
		}

		public void Unlock(string id)
		{
			Lifecycle(id, "unlock");
		}

		/// <summary>
		/// Sends the user the password reset e-mail.
		/// </summary>
		public void ResetPassword(string id)
		{
			Lifecycle(id, "reset_password?sendEmail=true");
		}

		/// <summary>
		/// Expires the password; with tempPassword a temporary one is set and returned (else null).
		/// </summary>
		public string ExpirePassword(string id, bool tempPassword = false)
		{
			JObject result = Lifecycle(id, "expire_password?tempPassword=" + (tempPassword ? "true" : "false"));
			return result == null ? null : (string)result["tempPassword"];
		}

		/// <summary>
		/// Deletes a deactivated user (a first call on an active user deactivates it).
		/// </summary>
		public void Delete(string id)
		{
			Connection.Send<JObject>(HttpMethod.Delete, UserUri(id, null), null);
		}

		/// <summary>
		/// Every user that the filter selects, page after page.
		/// </summary>
		public IEnumerable<User> GetFilteredEnumerator(FilterBuilder filter, SearchType searchType = SearchType.Filter, int pageSize = 200)
		{
			string parameter = searchType == SearchType.Query ? "q" : searchType == SearchType.ElasticSearch ? "search" : "filter";
			Uri next = Connection.Resolve(ResourcePath + "?limit=" + pageSize + "&" + parameter + "=" + Uri.EscapeDataString(filter.ToString()));
			while (next != null)
			{
				PagedResults<User> page = GetList(next, pageSize);
				foreach (User user in page.Results)
				{
					yield return user;
				}
				next = page.NextPage;
			}
		}

		private JObject Lifecycle(string id, string operation)
		{
			return Connection.Send<JObject>(HttpMethod.Post, UserUri(id, "lifecycle/" + operation), null);
		}

		private Uri UserUri(string id, string rest)
		{
			return Connection.Resolve(ResourcePath + "/" + Uri.EscapeDataString(id ?? string.Empty) + (rest == null ? string.Empty : "/" + rest));
		}
	}

	public class GroupsClient : ApiClient<Group>
	{
		internal GroupsClient(ApiConnection connection) : base(connection, "/api/v1/groups")
		{
		}

		public Group Get(string id)
		{
			return Connection.Send<Group>(HttpMethod.Get, Connection.Resolve(ResourcePath + "/" + Uri.EscapeDataString(id ?? string.Empty)), null);
		}

		/// <summary>
		/// The group with exactly this name; a missing group is the API's "not found" error (E0000007).
		/// </summary>
		public Group GetByName(string name)
		{
			Group[] found = Connection.Send<Group[]>(HttpMethod.Get, Connection.Resolve(ResourcePath + "?q=" + Uri.EscapeDataString(name ?? string.Empty)), null) ?? new Group[0];
			Group group = found.FirstOrDefault(g => g.Profile != null && g.Profile.Name == name);
			if (group == null)
			{
				throw new OktaException("E0000007", "Not found: Resource not found: " + name + " (UserGroup)", null, null, 404);
			}
			return group;
		}

		public Group Add(Group group)
		{
			return Connection.Send<Group>(HttpMethod.Post, Connection.Resolve(ResourcePath), new { profile = group.Profile });
		}

		public Group Update(Group group)
		{
			return Connection.Send<Group>(HttpMethod.Put, Connection.Resolve(ResourcePath + "/" + Uri.EscapeDataString(group.Id ?? string.Empty)), new { profile = group.Profile });
		}
	}

	public class GroupUsersClient : ApiClient<User>
	{
		private readonly Group group;

		internal GroupUsersClient(ApiConnection connection, Group group) : base(connection, "/api/v1/groups/" + Uri.EscapeDataString(group.Id ?? string.Empty) + "/users")
		{
			this.group = group;
		}

		public void Add(User user)
		{
			Connection.Send<JObject>(HttpMethod.Put, Connection.Resolve(ResourcePath + "/" + Uri.EscapeDataString(user.Id ?? string.Empty)), null);
		}

		public void Remove(User user)
		{
			Connection.Send<JObject>(HttpMethod.Delete, Connection.Resolve(ResourcePath + "/" + Uri.EscapeDataString(user.Id ?? string.Empty)), null);
		}
	}

	public class UserGroupsClient : ApiClient<Group>
	{
		internal UserGroupsClient(ApiConnection connection, User user) : base(connection, "/api/v1/users/" + Uri.EscapeDataString(user.Id ?? string.Empty) + "/groups")
		{
		}
	}
}

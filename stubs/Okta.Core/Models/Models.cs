// Stand-in for Okta.Core (not served): the user and group models as the Okta API writes them.
using System;
using Newtonsoft.Json;

namespace Okta.Core.Models
{
	public class User : OktaObject
	{
		// Times the API gives as null (a user that never logged in) read as DateTime.MinValue.
		[JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
		public string Id { get; set; }

		[JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
		public string Status { get; set; }

		[JsonProperty("transitioningToStatus", NullValueHandling = NullValueHandling.Ignore)]
		public string TransitioningToStatus { get; set; }

		[JsonProperty("created", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime Created { get; set; }

		[JsonProperty("activated", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime Activated { get; set; }

		[JsonProperty("statusChanged", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime StatusChanged { get; set; }

		[JsonProperty("lastLogin", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime LastLogin { get; set; }

		[JsonProperty("lastUpdated", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime LastUpdated { get; set; }

		[JsonProperty("passwordChanged", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime PasswordChanged { get; set; }

		[JsonProperty("profile", NullValueHandling = NullValueHandling.Ignore)]
		public UserProfile Profile { get; set; }

		[JsonProperty("credentials", NullValueHandling = NullValueHandling.Ignore)]
		public LoginCredentials Credentials { get; set; }
	}

	public class UserProfile : OktaObject
	{
		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		[JsonProperty("lastName")]
		public string LastName { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("login")]
		public string Login { get; set; }

		[JsonProperty("mobilePhone")]
		public string MobilePhone { get; set; }

		[JsonProperty("secondEmail")]
		public string SecondaryEmail { get; set; }
	}

	public class LoginCredentials : OktaObject
	{
		// The API leaves out a password or recovery question the user does not have (and never
		// gives their values); they read as empty.
		[JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
		public Password Password { get; set; } = new Password();

		[JsonProperty("recovery_question", NullValueHandling = NullValueHandling.Ignore)]
		public RecoveryQuestion RecoveryQuestion { get; set; } = new RecoveryQuestion();

		[JsonProperty("provider", NullValueHandling = NullValueHandling.Ignore)]
		public Provider Provider { get; set; }
	}

	public class Password
	{
		[JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
		public string Value { get; set; }
	}

	public class RecoveryQuestion
	{
		[JsonProperty("question", NullValueHandling = NullValueHandling.Ignore)]
		public string Question { get; set; }

		[JsonProperty("answer", NullValueHandling = NullValueHandling.Ignore)]
		public string Answer { get; set; }
	}

	public class Provider
	{
		[JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
		public string Type { get; set; }

		[JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
		public string Name { get; set; }
	}

	public class Group : OktaObject
	{
		public Group()
		{
		}

		public Group(string name, string description)
		{
			Profile = new GroupProfile { Name = name, Description = description };
		}

		[JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
		public string Id { get; set; }

		[JsonProperty("objectClass", NullValueHandling = NullValueHandling.Ignore)]
		public string[] ObjectClass { get; set; }

		[JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
		public string GroupType { get; set; }

		[JsonProperty("profile", NullValueHandling = NullValueHandling.Ignore)]
		public GroupProfile Profile { get; set; }
	}

	public class GroupProfile : OktaObject
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }
	}
}

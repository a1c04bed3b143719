// Stand-in for System.DirectoryServices.AccountManagement: the directory (and its container) that
// principals are saved in, and the users and groups the module makes there.
using System.DirectoryServices.Protocols;
using System.Globalization;

namespace System.DirectoryServices.AccountManagement
{
	public enum ContextType
	{
		Machine = 0,
		Domain = 1,
		ApplicationDirectory = 2
	}

	public enum GroupScope
	{
		Local = 0,
		Global = 1,
		Universal = 2
	}

	public class PrincipalException : Exception
	{
		public PrincipalException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	/// <summary>
	/// A directory server (or domain), the container new principals go into (the domain's Users
	/// container when none is given) and the credentials to write with.
	/// </summary>
	public class PrincipalContext : IDisposable
	{
		public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
		{
			if (contextType == ContextType.Machine)
				throw new PrincipalException("Local machine accounts are not kept in a directory.", null);
			ContextType = contextType;
			Name = name;
			Container = container;
			UserName = userName;
			Password = password;
		}

		public ContextType ContextType { get; private set; }

		public string Name { get; private set; }

		public string Container { get; private set; }

		public string UserName { get; private set; }

		public string Password { get; private set; }

		internal void Add(string cn, DirectoryAttribute[] attributes)
		{
			using (LdapConnection connection = Ldap.Connect(Name, UserName, Password))
			{
				string container = string.IsNullOrEmpty(Container) ? "CN=Users," + Ldap.RootDn(connection) : Container;
				AddRequest add = new AddRequest("CN=" + cn.Replace("\\", "\\\\").Replace(",", "\\,").Replace("+", "\\+").Replace("=", "\\=") + "," + container);
				foreach (DirectoryAttribute attribute in attributes)
				{
					if (attribute.Count > 0)
						add.Attributes.Add(attribute);
				}
				Ldap.Send(connection, add);
			}
		}

		public void Dispose()
		{
		}
	}

	public abstract class Principal
	{
		protected Principal(PrincipalContext context)
		{
			Context = context;
		}

		public PrincipalContext Context { get; private set; }

		public string Name { get; set; }

		public string SamAccountName { get; set; }

		public string Description { get; set; }

		public abstract void Save();

		internal static DirectoryAttribute Attribute(string name, string value)
		{
			return value == null ? new DirectoryAttribute { Name = name } : new DirectoryAttribute(name, value);
		}
	}

	/// <summary>
	/// A user account: saved as a 'user' entry, enabled (account control 512) or disabled (514).
	/// </summary>
	public class UserPrincipal : Principal
	{
		public UserPrincipal(PrincipalContext context) : base(context)
		{
		}

		public string EmailAddress { get; set; }

		public string VoiceTelephoneNumber { get; set; }

		public bool? Enabled { get; set; }

		public override void Save()
		{
			Context.Add(Name ?? SamAccountName, new[]
			{
				new DirectoryAttribute("objectClass", "user"),
				Attribute("sAMAccountName", SamAccountName),
				Attribute("sn", Name ?? SamAccountName),
				Attribute("mail", EmailAddress),
				Attribute("description", Description),
				Attribute("telephoneNumber", VoiceTelephoneNumber),
				Attribute("userAccountControl", Enabled == false ? "514" : "512")
			});
		}
	}

	/// <summary>
	/// A group: saved as a 'group' entry whose groupType holds its scope and, for a security group,
	/// the security flag.
	/// </summary>
	public class GroupPrincipal : Principal
	{
		public GroupPrincipal(PrincipalContext context) : base(context)
		{
		}

		public GroupScope? GroupScope { get; set; }

		public bool? IsSecurityGroup { get; set; }

		public override void Save()
		{
			int groupType = GroupScope == AccountManagement.GroupScope.Local ? 4 : GroupScope == AccountManagement.GroupScope.Universal ? 8 : 2;
			if (IsSecurityGroup != false)
				groupType |= unchecked((int)0x80000000);
			Context.Add(Name ?? SamAccountName, new[]
			{
				new DirectoryAttribute("objectClass", "group"),
				Attribute("sAMAccountName", SamAccountName),
				Attribute("description", Description),
				Attribute("groupType", groupType.ToString(CultureInfo.InvariantCulture))
			});
		}
	}
}

// Stand-in for System.DirectoryServices.ActiveDirectory: the domain of a directory server (its DNS name,
// from the server's default naming context) and the current machine's domain and forest.
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.DirectoryServices.ActiveDirectory
{
	public enum DirectoryContextType
	{
		Domain = 0,
		Forest = 1,
		DirectoryServer = 2,
		ConfigurationSet = 3,
		ApplicationPartition = 4
	}

	public class ActiveDirectoryOperationException : Exception
	{
		public ActiveDirectoryOperationException(string message) : base(message)
		{
		}
	}

	public class DirectoryContext
	{
		public DirectoryContext(DirectoryContextType contextType, string name)
		{
			ContextType = contextType;
			Name = name;
		}

		public DirectoryContextType ContextType { get; private set; }

		public string Name { get; private set; }
	}

	public class DomainController
	{
		internal DomainController(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class DomainControllerCollection : ReadOnlyCollectionBase
	{
		internal DomainControllerCollection(IEnumerable<DomainController> controllers)
		{
			InnerList.AddRange(controllers.ToArray());
		}

		public DomainController this[int index] => (DomainController)InnerList[index];
	}

	public class DomainCollection : ReadOnlyCollectionBase
	{
		internal DomainCollection(IEnumerable<Domain> domains)
		{
			InnerList.AddRange(domains.ToArray());
		}

		public Domain this[int index] => (Domain)InnerList[index];
	}

	public class Domain
	{
		private readonly string server;

		private Domain(string name, string server)
		{
			Name = name;
			this.server = server;
		}

		/// <summary>The domain's DNS name, as dc=example,dc=test gives example.test.</summary>
		public string Name { get; private set; }

		/// <summary>The server the domain was reached through.</summary>
		public DomainControllerCollection DomainControllers => new DomainControllerCollection(new[] { new DomainController(server) });

		/// <summary>The domain of the directory server or domain name the context gives.</summary>
		public static Domain GetDomain(DirectoryContext context)
		{
			using (LdapConnection connection = Ldap.Connect(context.Name, null, null))
			{
				string rootDn = Ldap.RootDn(connection);
				string name = string.Join(".", rootDn.Split(',').Select(p => p.Trim()).Where(p => p.StartsWith("dc=", StringComparison.OrdinalIgnoreCase)).Select(p => p.Substring(3)));
				return new Domain(name.Length == 0 ? context.Name : name, context.Name);
			}
		}

		/// <summary>The domain this machine is joined to; a machine in none has no domain.</summary>
		public static Domain GetCurrentDomain()
		{
			string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
			if (string.IsNullOrEmpty(domain))
				throw new ActiveDirectoryOperationException("Current security context is not associated with an Active Directory domain or forest.");
			return GetDomain(new DirectoryContext(DirectoryContextType.Domain, domain));
		}
	}

	public class Forest
	{
		private readonly Domain root;

		private Forest(Domain root)
		{
			this.root = root;
		}

		public DomainCollection Domains => new DomainCollection(new[] { root });

		public static Forest GetCurrentForest()
		{
			return new Forest(Domain.GetCurrentDomain());
		}
	}
}

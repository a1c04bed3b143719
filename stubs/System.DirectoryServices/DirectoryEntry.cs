// Stand-in for System.DirectoryServices: a directory object by its ADsPath; its properties are read from
// the server on first use and written back by CommitChanges (a new child is added, a read one modified).
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Text;

namespace System.DirectoryServices
{
	public class DirectoryEntry : IDisposable
	{
		private string server;
		private string dn;
		private PropertyCollection properties;
		private bool isNew;
		private string schemaClassName;

		public DirectoryEntry()
		{
		}

		public DirectoryEntry(string path) : this(path, null, null)
		{
		}

		public DirectoryEntry(string path, string username, string password) : this(path, username, password, AuthenticationTypes.Secure)
		{
		}

		public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType)
		{
			Path = path;
			Username = username;
			Password = password;
			AuthenticationType = authenticationType;
		}

		/// <summary>The entry of the DN on the server, bound with another entry's credentials.</summary>
		internal static DirectoryEntry At(string server, string dn, DirectoryEntry credentialsOf)
		{
			return new DirectoryEntry(Ldap.MakePath(server, dn), credentialsOf.Username, credentialsOf.Password, credentialsOf.AuthenticationType);
		}

		public string Path
		{
			get { return Ldap.MakePath(server, dn); }
			set
			{
				Ldap.Parse(value, out server, out dn);
				properties = null;
			}
		}

		public string Username { get; set; }

		public string Password { get; set; }

		public AuthenticationTypes AuthenticationType { get; set; }

		public string Name
		{
			get { return Dn.Split(',')[0]; }
		}

		public string SchemaClassName
		{
			get { return schemaClassName ?? (Properties["objectClass"].Cast<object>().LastOrDefault() as string); }
		}

		/// <summary>Binds, so that a wrong server, path or password throws.</summary>
		public object NativeObject
		{
			get
			{
				Properties.Load();
				// The framework returns the entry's ADSI COM object here; this stub returns the
				// entry itself, so code that casts the result to an ADSI interface fails.
				return this;
			}
		}

		/// <summary>The object's DN; a path without one names the server's default naming context.</summary>
		internal string Dn
		{
			get
			{
				if (dn == null)
					using (LdapConnection connection = Connect())
						dn = Ldap.RootDn(connection);
				return dn;
			}
		}

		internal string Server => server;

		internal LdapConnection Connect()
		{
			return Ldap.Connect(server, Username, Password);
		}

		public PropertyCollection Properties
		{
			get { return properties ?? (properties = new PropertyCollection(this)); }
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(this); }
		}

		public DirectoryEntry Parent
		{
			get
			{
				string current = Dn;
				int comma = IndexOfSeparator(current);
				return At(server, comma < 0 ? string.Empty : current.Substring(comma + 1), this);
			}
		}

		internal static int IndexOfSeparator(string dn)
		{
			for (int i = 0; i < dn.Length; i++)
			{
				if (dn[i] == '\\') i++;
				else if (dn[i] == ',') return i;
			}
			return -1;
		}

		internal static DirectoryEntry NewChild(DirectoryEntry parent, string rdn, string schemaClassName)
		{
			DirectoryEntry child = At(parent.server, rdn + "," + parent.Dn, parent);
			child.isNew = true;
			child.schemaClassName = schemaClassName;
			child.properties = new PropertyCollection(child, true);
			child.properties["objectClass"].Value = schemaClassName;
			int equals = rdn.IndexOf('=');
			if (equals > 0)
				child.properties[rdn.Substring(0, equals)].Value = rdn.Substring(equals + 1);
			return child;
		}

		/// <summary>
		/// Writes the changed properties: a new entry is added with all its properties, a read one
		/// gets each changed property replaced (or removed when emptied).
		/// </summary>
		public void CommitChanges()
		{
			using (LdapConnection connection = Connect())
			{
				if (isNew)
				{
					AddRequest add = new AddRequest(Dn);
					foreach (PropertyValueCollection property in Properties.All.Where(p => p.Count > 0))
						add.Attributes.Add(Attribute(property.PropertyName, property));
					Ldap.Send(connection, add);
					isNew = false;
				}
				else
				{
					PropertyValueCollection[] changed = Properties.All.Where(p => p.Changed).ToArray();
					if (changed.Length == 0) return;
					ModifyRequest modify = new ModifyRequest(Dn);
					foreach (PropertyValueCollection property in changed)
					{
						DirectoryAttributeModification modification = new DirectoryAttributeModification { Name = property.PropertyName, Operation = property.Count == 0 ? DirectoryAttributeOperation.Delete : DirectoryAttributeOperation.Replace };
						foreach (object value in property)
							Add(modification, value);
						modify.Modifications.Add(modification);
					}
					Ldap.Send(connection, modify);
				}
				foreach (PropertyValueCollection property in Properties.All)
					property.Changed = false;
			}
		}

		private static DirectoryAttribute Attribute(string name, IEnumerable values)
		{
			DirectoryAttribute attribute = new DirectoryAttribute { Name = name };
			foreach (object value in values)
				Add(attribute, value);
			return attribute;
		}

		private static void Add(DirectoryAttribute attribute, object value)
		{
			if (value is byte[] bytes) attribute.Add(bytes);
			else attribute.Add(Convert.ToString(value, Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The ADSI methods the module calls: SetPassword writes the password as the directory takes
		/// it (unicodePwd, the quoted password in UTF-16).
		/// </summary>
		public object Invoke(string methodName, params object[] args)
		{
			if (string.Equals(methodName, "SetPassword", StringComparison.OrdinalIgnoreCase))
			{
				using (LdapConnection connection = Connect())
				{
					byte[] password = Encoding.Unicode.GetBytes("\"" + (string)args[0] + "\"");
					Ldap.Send(connection, new ModifyRequest(Dn, DirectoryAttributeOperation.Replace, "unicodePwd", password));
				}
				return null;
			}
			// Only SetPassword is served; the framework passes any method name on to the ADSI
			// object, so a call such as ChangePassword works there but throws
			// NotSupportedException here.
			throw new NotSupportedException("The directory method " + methodName + " is not supported.");
		}

		public void Rename(string newName)
		{
			using (LdapConnection connection = Connect())
			{
				string current = Dn;
				int comma = IndexOfSeparator(current);
				string parent = comma < 0 ? string.Empty : current.Substring(comma + 1);
				Ldap.Send(connection, new ModifyDNRequest(current, parent, newName));
				dn = newName + (parent.Length == 0 ? string.Empty : "," + parent);
			}
		}

		public void RefreshCache()
		{
			// The framework reloads the cache from the server at once and throws if the object is
			// gone; this only drops it, and the next property read loads it again.
			properties = null;
		}

		public void RefreshCache(string[] propertyNames)
		{
			// The names are ignored and the whole cache is dropped, where the framework fetches
			// just the named properties, including constructed ones it would not load otherwise.
			properties = null;
		}

		public static bool Exists(string path)
		{
			DirectoryEntry entry = new DirectoryEntry(path);
			try
			{
				entry.Properties.Load();
				return true;
			}
			catch (DirectoryServicesCOMException)
			{
				return false;
			}
		}

		internal void Delete(DirectoryEntry child)
		{
			using (LdapConnection connection = Connect())
				Ldap.Send(connection, new DeleteRequest(child.Dn));
		}

		/// <summary>
		/// Empty, as every operation here opens and disposes its own LDAP connection; the
		/// framework's Close and Dispose release the entry's bound ADSI object.
		/// </summary>
		public void Close()
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The entry's properties by name (any case), read from the server on first use.
	/// </summary>
	public class PropertyCollection : IEnumerable
	{
		private readonly DirectoryEntry entry;
		private Dictionary<string, PropertyValueCollection> values;

		internal PropertyCollection(DirectoryEntry entry, bool empty = false)
		{
			this.entry = entry;
			if (empty)
				values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
		}

		internal void Load()
		{
			if (values != null) return;
			Dictionary<string, PropertyValueCollection> read = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
			using (LdapConnection connection = entry.Connect())
			{
				SearchResponse response = (SearchResponse)Ldap.Send(connection, new SearchRequest(entry.Dn, "(objectClass=*)", Protocols.SearchScope.Base, "*"));
				SearchResultEntry found = response.Entries.Cast<SearchResultEntry>().FirstOrDefault();
				if (found == null)
					throw new DirectoryServicesCOMException("There is no such object on the server.");
				foreach (DirectoryAttribute attribute in found.Attributes.Values)
					read[attribute.Name] = new PropertyValueCollection(attribute.Name, Ldap.Values(attribute));
			}
			values = read;
		}

		internal IEnumerable<PropertyValueCollection> All
		{
			get
			{
				Load();
				return values.Values;
			}
		}

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				Load();
				if (!values.TryGetValue(propertyName, out PropertyValueCollection property))
					values[propertyName] = property = new PropertyValueCollection(propertyName, new object[0]);
				return property;
			}
		}

		public bool Contains(string propertyName)
		{
			Load();
			return values.TryGetValue(propertyName, out PropertyValueCollection property) && property.Count > 0;
		}

		public ICollection PropertyNames
		{
			get
			{
				Load();
				return values.Where(v => v.Value.Count > 0).Select(v => v.Key).ToList();
			}
		}

		public int Count
		{
			get { return All.Count(p => p.Count > 0); }
		}

		public IEnumerator GetEnumerator()
		{
			return All.Where(p => p.Count > 0).GetEnumerator();
		}
	}

	/// <summary>
	/// One property's values; Value is null, the one value, or all of them as an array.
	/// </summary>
	public class PropertyValueCollection : CollectionBase
	{
		internal bool Changed;

		internal PropertyValueCollection(string propertyName, object[] initial)
		{
			PropertyName = propertyName;
			foreach (object value in initial)
				InnerList.Add(value);
		}

		public string PropertyName { get; private set; }

		public object Value
		{
			get { return Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray(); }
			set
			{
				InnerList.Clear();
				if (value is object[] many) InnerList.AddRange(many);
				else if (value != null) InnerList.Add(value);
				Changed = true;
			}
		}

		public object this[int index]
		{
			get { return InnerList[index]; }
			set { InnerList[index] = value; Changed = true; }
		}

		public int Add(object value)
		{
			Changed = true;
			return InnerList.Add(value);
		}

		public void AddRange(object[] value)
		{
			InnerList.AddRange(value);
			Changed = true;
		}

		public bool Contains(object value)
		{
			return InnerList.Contains(value);
		}

		public void Remove(object value)
		{
			InnerList.Remove(value);
			Changed = true;
		}

		protected override void OnClearComplete()
		{
			Changed = true;
		}
	}

	/// <summary>
	/// The children of an entry: a new one (written by its CommitChanges), one found by its relative
	/// name, one removed.
	/// </summary>
	public class DirectoryEntries : IEnumerable
	{
		private readonly DirectoryEntry parent;

		internal DirectoryEntries(DirectoryEntry parent)
		{
			this.parent = parent;
		}

		public DirectoryEntry Add(string name, string schemaClassName)
		{
			return DirectoryEntry.NewChild(parent, name, schemaClassName);
		}

		public DirectoryEntry Find(string name)
		{
			DirectoryEntry child = DirectoryEntry.At(parent.Server, name + "," + parent.Dn, parent);
			child.Properties.Load();
			return child;
		}

		public void Remove(DirectoryEntry entry)
		{
			parent.Delete(entry);
		}

		public IEnumerator GetEnumerator()
		{
			using (LdapConnection connection = parent.Connect())
			{
				SearchResponse response = (SearchResponse)Ldap.Send(connection, new SearchRequest(parent.Dn, "(objectClass=*)", Protocols.SearchScope.OneLevel, "1.1"));
				return response.Entries.Cast<SearchResultEntry>().Select(e => DirectoryEntry.At(parent.Server, e.DistinguishedName, parent)).ToList().GetEnumerator();
			}
		}
	}
}

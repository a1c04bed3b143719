/*
 * Static helpers that query and change a directory over LDAP: they list forest domains and domain
 * controllers, test whether a path exists, rename an object, and run group and organizational-unit
 * searches. GetSearcher builds a DirectorySearcher rooted at a server or at a given entity's path
 * with explicit credentials, and runs one search before returning it, so binding problems surface
 * there. The search helpers then reuse such a searcher, overwrite its Filter and SearchScope on
 * every call, and wrap each hit in ADGroup or ADOrgUnit. Caller-supplied names are escaped before
 * they enter a filter.
 */
using System;
using System.DirectoryServices;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ActiveDirectory
{
	public class ActiveDirectoryMethods
	{
		/// <summary>
		/// Resolves a friendly domain name to the Domain object's Name; on a
		/// DirectoryServicesCOMException the exception message is returned in place of a name,
		/// while any other exception propagates to the caller.
		/// </summary>
		public static string FriendlyDomainToLdapDomain(string friendlyDomainName)
		{
			string DN = null;
			try
			{
                DN = System.DirectoryServices.ActiveDirectory.Domain.GetDomain(new System.DirectoryServices.ActiveDirectory.DirectoryContext(System.DirectoryServices.ActiveDirectory.DirectoryContextType.Domain, friendlyDomainName)).Name;
			}
			catch (DirectoryServicesCOMException E)
			{
				DN = E.Message.ToString();
			}
			return DN;
		}

		/// <summary>
		/// Collects the Name of each domain in the current forest, as seen from the running
		/// process's context, into an untyped ArrayList of strings.
		/// </summary>
		public static ArrayList EnumerateDomains()
		{
			ArrayList N = new ArrayList();
            System.DirectoryServices.ActiveDirectory.DomainCollection domains = System.DirectoryServices.ActiveDirectory.Forest.GetCurrentForest().Domains;
            foreach (System.DirectoryServices.ActiveDirectory.Domain d in domains)
            {
                N.Add(d.Name);
            }
			return N;
		}

		/// <summary>
		/// Same pattern as EnumerateDomains, but over the domain controllers of the current domain.
		/// </summary>
		public static ArrayList EnumerateDomainControllers()
		{
			ArrayList N = new ArrayList();
            System.DirectoryServices.ActiveDirectory.DomainControllerCollection domainControllers = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain().DomainControllers;
            foreach (System.DirectoryServices.ActiveDirectory.DomainController d in domainControllers)
            {
                N.Add(d.Name);
            }
			return N;
		}

		public static bool Exists(string objectPath)
		{
			bool returnFlag = false;
			if (DirectoryEntry.Exists(@"LDAP://" + objectPath))
			{
				returnFlag = true;
			}
			return returnFlag;
		}

        public static ADGroup[] ListAllGroups(DirectorySearcher ds)
        {
            // The caller's searcher is changed in place: its Filter and SearchScope are
            // overwritten and stay set after return, while its existing SearchRoot decides where
            // the whole-subtree search starts.
            ds.Filter = ("(&(objectClass=group))");
            ds.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            List<ADGroup> groups = new List<ADGroup>();
            // Each result is wrapped before the using block disposes the collection, since the
            // SearchResult objects come from that collection.
            using (SearchResultCollection results = ds.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    groups.Add(new ADGroup(result));
                }
            }
            return groups.ToArray();
        }

        public static ADGroup[] FindGroupByName(DirectorySearcher ds, string groupName)
        {
            // The name is wrapped in wildcards for a substring match, so Sales gives
            // (&(objectClass=group)(name=*Sales*)) and also matches Sales Team; escaping keeps a *
            // typed by the caller literal instead of adding more wildcards.
            ds.Filter = ("(&(objectClass=group)(name=*" + EscapeLdapFilterValue(groupName) + "*))");
            ds.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            List<ADGroup> groups = new List<ADGroup>();
            using (SearchResultCollection results = ds.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    groups.Add(new ADGroup(result));
                }
            }
            return groups.ToArray();
        }

        public static ADOrgUnit[] ListAllOUs(DirectorySearcher ds)
        {
            List<ADOrgUnit> results = new List<ADOrgUnit>();
            ds.Filter = ("(&(objectClass=organizationalUnit))");
            ds.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            using (SearchResultCollection found = ds.FindAll())
            {
                foreach(var o in found)
                {
                    ADOrgUnit temp = new ADOrgUnit((SearchResult)o);
                    results.Add(temp);
                }
            }
            return results.ToArray();
        }

        public static ADOrgUnit[] FindOUsByName(DirectorySearcher ds, string OUName)
        {
            List<ADOrgUnit> results = new List<ADOrgUnit>();
            // Unlike FindGroupByName there are no wildcards, so only OUs whose name equals OUName
            // are returned, anywhere below the searcher's root.
            ds.Filter = ("(&(objectClass=organizationalUnit)(name=" + EscapeLdapFilterValue(OUName) + "))");
            ds.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            using (SearchResultCollection found = ds.FindAll())
            {
                foreach(var o in found)
                {
                    ADOrgUnit ou = new ADOrgUnit((SearchResult)o);
                    results.Add(ou);
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Returns the first value of the property as text, or an empty string when the result does
        /// not carry it; further values of a multi-valued property are ignored.
        /// </summary>
        public static string GetPropertyFromSearchResult(SearchResult x, string propertyName)
        {
            if (x.Properties.Contains(propertyName))
            {
                return x.Properties[propertyName][0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The new relative name always gets a CN= prefix, so this fits objects named by CN; the
        /// entry is bound without credentials, as the current process identity.
        /// </summary>
        public static void Rename(string objectDn, string newName)
        {
            DirectoryEntry entry = new DirectoryEntry("LDAP://" + objectDn);
            entry.Rename("CN=" + newName);
        }

        /// <summary>
        /// Unpacks server, user and password from the step settings; with no entity the search
        /// starts at the server root.
        /// </summary>
        public static DirectorySearcher GetSearcher(ADStepSettings connectionSettings, ADEntity entityToSearchThrough = null)
        {
            return GetSearcher(connectionSettings.ServerIPorName, connectionSettings.User, connectionSettings.Password, entityToSearchThrough);
        }

        public static DirectorySearcher GetSearcher(string serverIp, string userName, string userPassword, ADEntity entityToSearchThrough)
        {
            DirectorySearcher searcher = new DirectorySearcher();
            DirectoryEntry entry;
            if (entityToSearchThrough == null)
            {
                entry = new DirectoryEntry(string.Format("LDAP://{0}", serverIp), userName, userPassword);
            }
            else
                entry = new DirectoryEntry(entityToSearchThrough.Path, userName, userPassword);

            try
            {
                string sVal = entry.Properties["distinguishedName"].Value.ToString();
            }
            catch
            {
            }
            searcher.SearchRoot = entry;
            // The FindOne result is discarded; the call runs one search against the root, so a bad
            // server, path or credential throws here rather than later in the search helpers.
            searcher.FindOne();
            return searcher;
        }

        /// <summary>
        /// Escapes the characters that carry meaning in an LDAP filter value as a backslash and two
        /// hex digits, so a(b)* becomes a\28b\29\2a; null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }

	}
}

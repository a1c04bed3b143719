using System;
using TorveNor;
using TorveNor.Design.Flow;
using System.DirectoryServices;

namespace ActiveDirectory
{
    [AutoRegisterMethodsOnClass(true,
         new string[] { "Integration/Active Directory" }, RegisterForAgents = true)]
    public class ActiveDirectoryOUSteps
    {
        static Log log = new Log("Active Directory");
        const string LDAP_PREFIX = "LDAP://";
        const string OU_PREFIX = "OU=";
        public void CreateOU(ADStepSettings ConnectionSettings, string NewOUName, string NewOUDescription, string ParentOU)
        {
            string LdapPath;
            if (String.IsNullOrEmpty(ParentOU))
            {
                LdapPath = LDAP_PREFIX + ConnectionSettings.ServerIPorName;
            }
            else
            {
                if (!ParentOU.StartsWith(OU_PREFIX) && !ParentOU.StartsWith(LDAP_PREFIX))
                {
                    throw new Exception("You must specify the full path to the parent OU, like OU=My OU,DC=mycompany,DC=com");
                }

                if (ParentOU.StartsWith(LDAP_PREFIX))
                {
                    LdapPath = ParentOU;
                }
                else
                {
                    //it begins with OU and doesn't have LDAP.  Add server name in the middle
                    LdapPath = LDAP_PREFIX + ConnectionSettings.ServerIPorName + "/" + ParentOU;
                }
            }

            DirectoryEntry deRoot;
            try
            {
                deRoot = new DirectoryEntry(LdapPath, ConnectionSettings.User, ConnectionSettings.Password);
                // RefreshCache forces the bind, so a bad path or bad credentials fail here with a
                // helpful message and not later at commit.
                deRoot.RefreshCache();
            }
            catch (Exception ex)
            {
                if (!String.IsNullOrEmpty(ParentOU))
                {
                    //is a parent so error is likely due to bad path causing bind failure
                    log.Error("Error binding, does Parent OU have full path like OU=My OU,DC=mycompany,DC=com");
                    throw new Exception("Error binding to OU, does Parent OU have full path like OU=My OU,DC=mycompany,DC=com", ex);
                }
                else
                    throw;
            }
            //now, create a child entry using the info provided
            //first, add the OU portion to the name
            string childOU = String.Format("OU={0}", NewOUName);
            //next, create the entry with with the entry and the type
            DirectoryEntry deChild = deRoot.Children.Add(childOU, "OrganizationalUnit");
            //next, add the properties
            if (!String.IsNullOrEmpty(NewOUDescription))
                deChild.Properties["description"].Add(NewOUDescription);
            //finally, commit the changes
            deChild.CommitChanges();
        }

        public ADOrgUnit[] SearchForOrgUnits(ADStepSettings ConnectionSettings, string OUName, string ParentOU)
        {
            // ParentOU is not used; the search always starts at the server root.
            return ActiveDirectoryMethods.FindOUsByName(
                ActiveDirectoryMethods.GetSearcher(
                    ConnectionSettings.ServerIPorName, ConnectionSettings.User, ConnectionSettings.Password, null), OUName);
        }

    }
}

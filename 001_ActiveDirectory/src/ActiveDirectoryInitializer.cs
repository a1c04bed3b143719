/*
 * Checks, when the module's licence data is validated, that the current licence policy allows the
 * directory LDAP action, and throws LicensePolicyExceededException when it does not; neither
 * parameter is read, so the outcome depends only on that policy.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow;
using TorveNor.Design;
using System.DirectoryServices.AccountManagement;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace ActiveDirectory
{
    public class ActiveDirectoryInitializer : IModuleLicense
    {
        public void ValidateLicenseData(bool isPlatformOnTempLicense, ModuleLicenseDetail[] moduleLicenses)
        {
            if (!LicensePolicyRegistry.GetLicensePolicy().IsAllowed(TorveNor.LicensingCore.LicenseActions.ActiveDirectoryLDAP))
            {
                throw new LicensePolicyExceededException("Your license does not grant access to the RalvoRia Module.  Please contact support for a license.");
            }
        }

    }
}

/*
 * Hooks for start, user login and module install, along with checks. IsAllowed tests one
 * LicenseActions value, and the policy also returns a nullable expiration date, CI data, the
 * product family, and a release call.
 */
using System;

namespace TorveNor.LicensingCore
{
    public interface ILicensePolicy
    {
        void OnStart();

        void OnUserLogin(string accountId);

        void OnModuleInstall(string moduleName, string servicesDllDirectory);

        bool IsAllowed(LicenseActions action);

        DateTime? GetExpirationDate();

        byte[] GetCIData();

        ProductFamily GetProductFamily();

        void ReleaseLicense();
    }
}

using TorveNor;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer;
using System;


namespace RalroRel.Utils
{
    internal sealed class CoreLicensePolicy : ILicensePolicy
    {
        public void OnStart() { }
        public void OnUserLogin(string accountId) { }
        public void OnModuleInstall(string moduleName, string servicesDllDirectory) { }
        public bool IsAllowed(LicenseActions action) => true;
        public DateTime? GetExpirationDate() => null;
        public byte[] GetCIData() => new byte[0];
        public ProductFamily GetProductFamily() => ProductFamily.Enterprise;
        public void ReleaseLicense() { }
    }
}

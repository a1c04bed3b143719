/*
 * Module license hook whose validation body is empty, performing no checks.
 */
using TorveNor;

namespace Decisions.HubSpot
{
    public class HubSpotInitializer : IModuleLicense
    {
        public void ValidateLicenseData(bool isPlatformOnTempLicense, ModuleLicenseDetail[] moduleLicenses)
        {
        }
    }
}

/*
 * Implements IModuleLicense with an empty ValidateLicenseData, so validation never throws.
 */
using TorveNor;

namespace Decisions.PGP.Steps
{
    public class PGPInitializer : IModuleLicense
    {
        public void ValidateLicenseData(bool isPlatformOnTempLicense, ModuleLicenseDetail[] moduleLicenses)
        {
        }
    }
}

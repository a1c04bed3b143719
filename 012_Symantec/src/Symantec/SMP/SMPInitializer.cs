/*
 * Implements the platform's module license interface for the SMP module.
 */
using TorveNor;

namespace Symantec.SMP
{
    public class SMPInitializer : TorveNor.IModuleLicense
    {
        public void ValidateLicenseData(bool isPlatformOnTempLicense, ModuleLicenseDetail[] moduleLicenses)
        {
        }
    }
}

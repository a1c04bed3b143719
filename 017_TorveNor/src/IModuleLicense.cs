/*
 * Checks module license details and is told whether the platform runs on a temporary license.
 */
namespace TorveNor
{
    public interface IModuleLicense
    {
        void ValidateLicenseData(bool isPlatformOnTempLicense, ModuleLicenseDetail[] moduleLicenses);
    }
}

/*
 * Provides an ILicensePolicy implementation whose members all raise
 * UnsignedLicensePolicyException, together with that exception, whose message is fixed by its
 * constructor.
 */
using System;
using TorveNor.LicensingCore;

namespace TorveNor.ServiceLayer;

/// <summary>
/// License policy that throws on every call.
/// </summary>
public class UnsignedLicensePolicyLoadedPolicy : ILicensePolicy
{
    public void OnStart()
    {
        throw new UnsignedLicensePolicyException();
    }

    public void OnUserLogin(string account)
    {
        throw new UnsignedLicensePolicyException();
    }

    public void OnModuleInstall(string moduleName, string serviceAssemblyDirectory)
    {
        throw new UnsignedLicensePolicyException();
    }

    /// <summary>
    /// IsAllowed throws instead of returning false, so a caller gets an exception rather than a
    /// denial for any action.
    /// </summary>
    public bool IsAllowed(LicenseActions action)
    {
        throw new UnsignedLicensePolicyException();
    }

    public DateTime? GetExpirationDate()
    {
        throw new UnsignedLicensePolicyException();
    }

    public byte[] GetCIData()
    {
        throw new UnsignedLicensePolicyException();
    }

    public ProductFamily GetProductFamily()
    {
        throw new UnsignedLicensePolicyException();
    }

    public string GetLicId()
    {
        throw new UnsignedLicensePolicyException();
    }

    /// <summary>
    /// ReleaseLicense also throws, so cleanup code calling it on this policy must handle the
    /// exception.
    /// </summary>
    public void ReleaseLicense()
    {
        throw new UnsignedLicensePolicyException();
    }
}

/// <summary>
/// Only a parameterless constructor exists, so every instance carries the same fixed message.
/// </summary>
public class UnsignedLicensePolicyException : Exception
{
    public UnsignedLicensePolicyException() : base("Unsigned license policy loaded")
    {
    }
}

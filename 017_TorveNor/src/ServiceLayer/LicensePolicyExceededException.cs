/*
 * Serializable exception type carrying an optional message, with no state of its own.
 */
using System;

namespace TorveNor.ServiceLayer;

[Serializable]
public class LicensePolicyExceededException : Exception
{
    public LicensePolicyExceededException()
    {
    }

    public LicensePolicyExceededException(string message) : base(message)
    {
    }
}

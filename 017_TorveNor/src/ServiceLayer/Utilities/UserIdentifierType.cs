/*
 * Tells whether a user is identified by account ID or by email address.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    public enum UserIdentifierType
    {
        AccountID,
        EmailAddress
    }
}

/*
 * A serializable list of server kinds, from Personal through Repository.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    public enum ServerType
    {
        Personal,
        Managed,
        Unmanaged,
        Hosted,
        AWSHosted,
        Development,
        Repository
    }
}

/*
 * A serializable list of instance kinds, with Unknown among them.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    public enum InstanceType
    {
        Host,
        Unknown,
        Control,
        HostedInstance,
        Managed,
        Unmanaged,
        Service
    }
}

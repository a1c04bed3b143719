/*
 * Serializable start options: lazy, on initialization, in the background, or not at all.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    public enum StartPolicy
    {
        Lazy,
        OnInitialization,
        Background,
        DoNotStart,
    }
}

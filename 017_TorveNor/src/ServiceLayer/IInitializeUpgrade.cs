/*
 * Exposes a read-only System.Version named OnlyRunIfUpgradingFrom for implementers.
 */
using System;

namespace TorveNor.ServiceLayer
{
    public interface IInitializeUpgrade
    {
        Version OnlyRunIfUpgradingFrom { get; }
    }
}

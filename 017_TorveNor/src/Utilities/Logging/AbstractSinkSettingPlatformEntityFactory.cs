/*
 * Lets the platform look up sink settings by id. Initialize registers this factory as the fetcher
 * for AbstractSinkSetting, and each lookup passes the id to LogSettings as a sink name.
 */
using System;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.LicenseRequest;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Compact;
using Serilog.Formatting.Display;

namespace TorveNor.Utilities.Logging
{
    public class AbstractSinkSettingPlatformEntityFactory : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The requested type is ignored; only the id is used as the name.
            return LogSettings.GetSinkSettingByName(id);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(AbstractSinkSetting),this);
        }
    }
}

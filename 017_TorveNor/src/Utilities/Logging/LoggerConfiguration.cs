/*
 * A sink configuration builds a Serilog ILogger and names its settings type. The generic form also
 * exposes typed settings that derive from AbstractSinkSetting.
 */
using System;
using Serilog;
using Serilog.Events;

namespace TorveNor.Utilities.Logging
{
    public interface ISinkConfiguration
    {
        Serilog.ILogger Configure();
        Type SettingType { get; }
    }

    public interface ILoggerConfiguration<T> : ISinkConfiguration
        where T : AbstractSinkSetting
    {
        T SinkSettings { get; }
    }
}

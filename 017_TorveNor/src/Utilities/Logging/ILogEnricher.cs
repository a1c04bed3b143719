/*
 * Derives a sequence of DataPair items from a Serilog LogEvent.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using Serilog.Core;
using Serilog.Events;
using System.Collections.Generic;

namespace TorveNor.Utilities.Logging
{
    public interface ILogEnricher
    {
        IEnumerable<DataPair> GetData(LogEvent ev);
    }
}

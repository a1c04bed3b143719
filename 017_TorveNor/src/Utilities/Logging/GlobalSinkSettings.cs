/*
 * Settings for the global sink, named "Global", with the use-global flag hidden from the editor
 * and left out of JSON, since this sink is the global setting.
 */
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Compact;
using Serilog.Formatting.Display;
using Serilog.Sinks.File;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.LicenseRequest;
using Serilog.Formatting;
using Serilog.Formatting.Json;

namespace TorveNor.Utilities.Logging
{
    public class GlobalSinkSettings : AbstractSinkSetting
    {
        [PropertyHidden]
        public override string Name => "Global";
        
        [PropertyHidden]
        [JsonIgnore]
        public override bool UseGlobalSetting { get; set; }
    }
}

/*
 * Extends the JSON column description with a persisted Formatter string and marks it as an
 * IJqgridFormatter. It keeps the same camelCase naming.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Welnotec.Components
{


    [Writable]
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemTypeNameHandling = TypeNameHandling.Objects)]
    public class GridColumnWithFormatter : GridColumnInfo, IJqgridFormatter
    {
        public GridColumnWithFormatter()
        {
        }

        [WritableValue]
        public string Formatter { get; set; }
    }
}

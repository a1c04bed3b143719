using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps.Json
{
    /// <summary>
    /// Steps reading JSON text: whether it is valid, and an array of arrays as dynamic data rows
    /// (the Nth element of an inner array is the row's Nth field).
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Data", "JSON")]
    public static class JsonSteps
    {
        /// <summary>
        /// False for no text and for text that is not JSON.
        /// </summary>
        public static bool TestJsonIsValid(string jsonText)
        {
            if (string.IsNullOrWhiteSpace(jsonText))
                return false;
            try
            {
                JToken.Parse(jsonText);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// The array of arrays held by the property propertyName of the JSON object.
        /// </summary>
        public static DynamicDataRow[] GetDynamicDataRowFromJson(string jsonText, string propertyName)
        {
            return GetRows((JArray)JObject.Parse(jsonText)[propertyName]);
        }

        public static DynamicDataRow[] GetDynamicDataRowFromRawJsonArray(string jsonArrayText)
        {
            return GetRows(JArray.Parse(jsonArrayText));
        }

        private static DynamicDataRow[] GetRows(JArray rows)
        {
            if (rows == null)
                return new DynamicDataRow[0];
            return rows.Select((row, index) => new DynamicDataRow((row as JArray ?? new JArray(row))
                    .Select((cell, position) => new DataPair(position.ToString(), cell is JValue value ? value.Value : cell.ToString(Formatting.None)))
                    .ToArray()) { Row = index })
                .ToArray();
        }
    }
}

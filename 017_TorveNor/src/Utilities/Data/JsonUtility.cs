using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using TorveNor.ServiceLayer.Services.ContextData;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorveNor.Utilities.Data
{
    public static class JsonUtility
    {
        #region Common Methods
        /// <summary>
        /// Validate json text. The text can be json object, json array, combination of object and array, plain text, or empty string
        /// </summary>
        /// <param name="jsonText">
        ///     If JsonText has HTTP header, the actual message body used to validate.
        /// </param>
        /// <returns>If the text is a valid json, it return 'true'. Otherwise, return 'false'.</returns>
        public static bool Validate(string jsonText)
        {
            // Null or empty text is reported invalid, even though the summary lists the empty
            // string as accepted.
            if (String.IsNullOrEmpty(jsonText))
                return false;

            JObject[] jobjs;
            return TryToGetJObjects(jsonText, out jobjs);
        }

        /// <summary>
        /// Check if the property exist in the jsonText.
        /// </summary>
        public static bool DoesPropertyExist(string jsonText, string propertyName)
        {
            return GetValueByName(jsonText, propertyName) != null;
        }

        /// <summary>
        /// Get the first value of a certain property name.
        /// </summary>
        public static string GetValueByName(string jsonText, string name)
        {
            // Both arguments are required; null or empty throws ArgumentNullException.
            if (String.IsNullOrEmpty(jsonText))
                throw new ArgumentNullException("jsonText", "jsonText is not specified");

            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name", "name is not specified");

            // try to get the string
            JObject[] jobjs;
            // Returns the value from the first object that has the path; for a top-level array,
            // objects are tried in order.
            if (TryToGetJObjects(jsonText, out jobjs) && jobjs != null)
            {
                foreach (JObject jobj in jobjs)
                {
                    string value;
                    if (TryToGetJsonValue(jobj, name, out value))
                        return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the property that is an array and separates it into a string array representing the value of each array element
        /// </summary>
        public static string[] GetArrayByName(string jsonText, string arrayName)
        {
            if (String.IsNullOrEmpty(jsonText))
                throw new ArgumentNullException("jsonText", "jsonText is not specified");

            if (String.IsNullOrEmpty(arrayName))
                throw new ArgumentNullException("arrayName", "arrayName is not specified");

            // try to get the string
            JObject[] jobjs;
            if (TryToGetJObjects(jsonText, out jobjs) && jobjs != null)
            {
                foreach (JObject jobj in jobjs)
                {
                    string[] values;
                    if (TryToGetJsonArray(jobj, arrayName, out values))
                        return values;
                }
            }

            return null;
        }

        /// <summary>
        /// Flattens the token depth first into one pair per leaf, keyed by its JSON path, such as
        /// "a.b[0]".
        /// </summary>
        public static List<DataPair> GetDataPairsForToken(JToken jt)
        {
            List<DataPair> returnValue = new List<DataPair>();
            foreach (JToken child in jt.Children())
            {
                if (child.HasValues)
                {
                    returnValue.AddRange(GetDataPairsForToken(child));
                }
                else
                {
                    returnValue.Add(new DataPair(child.Path, child.ToString()));
                }
            }
            return returnValue;
        }
        #endregion

        private static bool TryToGetJsonValue(JObject obj, string name, out string value)
        {
            try
            {
                // The name is a JSON path, so "a.b" reaches a nested property. Any error while
                // selecting counts as not found.
                JToken token = obj.SelectToken(name);
                if (token != null)
                {
                    value = token.ToString();
                    return true;
                }
            }
            catch{}
            
            value = null;
            return false;
        }

        private static bool TryToGetJsonArray(JObject obj, string name, out string[] value)
        {
            try
            {
                JToken token = obj.SelectToken(name);
                if (token != null)
                {
                    // Each child is turned to text; for an object token the children are its
                    // properties rather than array items.
                    value = token.Select(t => t.ToString()).ToArray();
                    return true; 
                }
            }
            catch { }

            value = null;
            return false;
        }

        private static bool TryToGetJObjects(string jsonText, out JObject[] jobjects)
        {
            jobjects = null;

            bool isValidJson = true;

            try
            {
                // For a raw HTTP response, parsing starts at the first blank line, so the headers
                // are skipped; the separator whitespace left at the start is ignored by the
                // reader.
                using (StringReader sr = new StringReader(jsonText.StartsWith("HTTP/") ? jsonText.Substring(jsonText.IndexOf("\r\n\r\n")) : jsonText))
                using (var jsonReader = new JsonTextReader(sr))
                {
                    var rootToken = JToken.ReadFrom(jsonReader);

                    // Any array element that is not an object makes the cast throw, and the whole
                    // text is then reported invalid.
                    if (rootToken is JArray)
                        jobjects = ((JArray)rootToken).Cast<JObject>().ToArray();
                    else if (rootToken is JObject)
                        jobjects = new[] { rootToken as JObject };
                }
            }
            catch
            {
                isValidJson = false;
            }

            // Valid JSON that is neither an object nor an array still returns true, with jobjects
            // left null.
            return isValidJson;
        }
    }
}

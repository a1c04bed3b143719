using System;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace TorveNor.ServiceLayer.Services.APIService
{
    /// <summary>
    /// Runs flows and rules called as APIs; the REST execution service uses its helpers to tell
    /// how posted input data is written and whether a parameter type accepts null.
    /// </summary>
    public class FlowRuleExecutionAPIService
    {
        /// <summary>
        /// Whether the text is a JSON object or array (leading and trailing white space ignored).
        /// </summary>
        public static bool IsJson(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;

            input = input.Trim();
            if (!((input.StartsWith("{") && input.EndsWith("}")) || (input.StartsWith("[") && input.EndsWith("]"))))
                return false;

            try
            {
                JToken.Parse(input);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the text is a well formed XML document.
        /// </summary>
        public static bool IsXML(string input)
        {
            if (string.IsNullOrWhiteSpace(input) || !input.TrimStart().StartsWith("<"))
                return false;

            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(input);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a value of the type may be null: reference types and Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullable(Type type)
        {
            if (type == null)
                return true;
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
    }
}

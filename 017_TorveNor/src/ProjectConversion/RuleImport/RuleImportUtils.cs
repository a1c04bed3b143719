using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.ProjectConversion.RuleImport
{
    public static class RuleImportUtils
    {
        static readonly Log Log = new Log(typeof(RuleImportUtils));

        /// <summary>
        /// Convert from legacy type names to type names
        /// </summary>
        /// <param name="typeName">Name of type</param>
        /// <returns>Converted type</returns>
        public static string SanitizeTypeName(string typeName)
        {
            // Null or empty maps to string. Matching ignores case, so "Number" maps to
            // System.Int32, and unknown names are returned unchanged.
            if (string.IsNullOrEmpty(typeName))
            {
                return typeof(string).FullName;
            }

            switch (typeName.ToLower())
            {
                case "number":
                    return typeof(int).FullName;
                case "date":
                    return typeof(DateTime).FullName;
                case "text":
                    return typeof(string).FullName;
                default:
                    return typeName;
            }
        }

        /// <summary>
        /// Converts a string to a type
        /// </summary>
        /// <param name="stringValue">string representing value</param>
        /// <param name="toType">Type to convert to</param>
        /// <param name="throwError">If true, throws an exception on error.  Otherwise, returns null.</param>
        /// <returns>An instance of type with stringValue's value</returns>
        public static object? ConvertFromString(string? stringValue, Type toType, bool throwError = true)
        {
            if (toType == null)
            {
                throw new ArgumentNullException(nameof(toType));
            }
            // Thrown outside the try, so arrays fail even when throwError is false.
            if (toType.IsArray)
            {
                throw new Exception("String can not be converted to array");
            }

            try
            {
                // The type's string converter is preferred; Convert.ChangeType covers types whose
                // converter cannot read strings. With throwError false, a failure is logged and
                // null is returned.
                var mapper = TypeDescriptor.GetConverter(toType);
                if (mapper?.CanConvertFrom(typeof(string)) == true)
                {
                    return mapper.ConvertFromString(stringValue);
                }

                return Convert.ChangeType(stringValue, toType);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (throwError)
                {
                    throw;
                }
                return null;
            }
        }

        public static T? ConvertFromString<T>(string? stringValue)
        {
            return (T)ConvertFromString(stringValue, typeof(T))!;
        }

        /// <summary>
        /// Converts a string array to an array of type
        /// </summary>
        /// <param name="listValueData"></param>
        /// <param name="arrayType"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static object ConvertFromStringList(string[] listValueData, Type arrayType)
        {
            if (arrayType == null)
            {
                throw new ArgumentNullException(nameof(arrayType));
            }
            if (!arrayType.IsArray || arrayType.GetElementType() == null)
            {
                throw new Exception("Type must be an array");
            }

            // Each element is converted with throwError true, so the first bad element throws. The
            // copy turns the object results into a typed array: {"1","2"} with int[] gives
            // int[]{1,2}.
            var result = listValueData.Select(s => ConvertFromString(s, arrayType.GetElementType()!)).ToArray();
            
            var converted = Array.CreateInstance(arrayType.GetElementType()!, result.Length);

            Array.Copy(result, converted, result.Length);
            
            return converted;
        }
        
        public static T ConvertFromStringList<T>(string[] listValueData)
        {
            return (T)ConvertFromStringList(listValueData, typeof(T));
        }

        /// <summary>
        /// Tries to deserialize JSON to an object or type
        /// </summary>
        /// <typeparam name="T">Type to create</typeparam>
        /// <param name="json">JSON</param>
        /// <returns></returns>
        /// <exception cref="BusinessRuleException"></exception>
        public static T Deserialize<T>(string json)
        {
            return (T)Deserialize(json, typeof(T))!;
        }

        /// <summary>
        /// Parse failures become BusinessRuleException with the parser message appended.
        /// </summary>
        public static object? Deserialize(string json, Type toType)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, toType);
            }
            catch (Exception e)
            {
                throw new BusinessRuleException("String might not be correct JSON" + e.Message);
            }
        }
        
        /// <summary>
        /// Deserializes ConvertedRule from json
        /// </summary>
        /// <param name="ruleJson"></param>
        /// <returns></returns>
        /// <exception cref="BusinessRuleException"></exception>
        public static ConvertedRule DeserializeRule(string ruleJson)
        {
            // Deserialize already wraps failures, so the final message carries both prefixes.
            try
            {
                return Deserialize<ConvertedRule>(ruleJson);
            }
            catch (Exception e)
            {
                throw new BusinessRuleException("Rule configuration is invalid" +  e.Message);
            }
        }
    }
}

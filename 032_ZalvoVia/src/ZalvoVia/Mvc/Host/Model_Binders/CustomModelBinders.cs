/*
 * Model binders that turn raw request values into typed action parameters. Each binder reads from
 * the binding context's value provider under the model name and always sets a successful result,
 * which may be null when the value is missing. The binders produce a comma-split string array, a
 * value that becomes a DateTime when it parses and a string otherwise, and a DataPair built from
 * two keyed sub-values. The provider below attaches the comma binder to string[] parameters.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace ZalvoVia.Mvc.Host.Model_Binders
{
    /// <summary>
    /// Binds a single request value to a string array by splitting it on commas.
    /// </summary>
    public class CommaSeperatedStringArrayModelBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            // The result is always Success, so a missing value binds as null instead of adding a
            // model-state error.
            bindingContext.Result = ModelBindingResult.Success(BindModel(bindingContext));
            return Task.CompletedTask;
        }

        public object BindModel(ModelBindingContext bindingContext)
        {
            string key = bindingContext.ModelName;
            ValueProviderResult valueResult = bindingContext.ValueProvider.GetValue(key);

            // A missing key and an empty value both yield null, not an empty array.
            if (valueResult == ValueProviderResult.None || String.IsNullOrEmpty(valueResult.ToString()))
                return null;

            // "a,b" gives ["a","b"] and "a,,b" gives ["a","","b"]; parts are not trimmed, so "a,
            // b" yields " b".
            return valueResult.ToString().Split(',');
        }
    }

    /// <summary>
    /// Gives every string[] parameter that is not read from the request body the comma separated
    /// binder, as the older host registered it for string[]; a repeated key's values arrive joined by
    /// commas, as in the attempted value.
    /// </summary>
    public class CommaSeperatedStringArrayModelBinderProvider : IModelBinderProvider
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            if (context.Metadata.ModelType == typeof(string[]) && context.BindingInfo.BindingSource != BindingSource.Body)
                return new CommaSeperatedStringArrayModelBinder();
            return null;
        }
    }

    /// <summary>
    /// Binds one value as a DateTime when DateTime.Parse accepts it, and otherwise as the raw
    /// string.
    /// </summary>
    public class DynamicParameterModelBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            bindingContext.Result = ModelBindingResult.Success(BindModel(bindingContext));
            return Task.CompletedTask;
        }

        public object BindModel(ModelBindingContext bindingContext) {
            string key = bindingContext.ModelName;
            ValueProviderResult valueResult = bindingContext.ValueProvider.GetValue(key);

            if (valueResult == ValueProviderResult.None || String.IsNullOrEmpty(valueResult.ToString()))
                return null;

            try
            {
                // Parsing uses the current culture; text such as "abc" throws a FormatException,
                // which is swallowed below so the string is returned instead.
                DateTime dateValue = DateTime.Parse(valueResult.ToString());
                return dateValue;
            }
            catch(Exception)
            {
                
            }
            return valueResult.ToString();
        }
    }

    public class DataPairParameterModelBinder : IModelBinder
    {
        /// <summary>
        /// The pattern is unanchored and padded with \w*, so it matches when a year-month-day
        /// shaped digit run appears anywhere in the text; the match only decides whether TryParse
        /// is attempted.
        /// </summary>
        const string ISODateRegex = @"\w*(\d{4})\D?(0[1-9]|1[0-2])\D?([12]\d|0[1-9]|3[01])(\D?([01]\d|2[0-3])\D?([0-5]\d)\D?([0-5]\d)?\D?(\d{3})?([zZ]|([\+-])([01]\d|2[0-3])\D?([0-5]\d)?)?)?\w*";
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            bindingContext.Result = ModelBindingResult.Success(BindModel(bindingContext));
            return Task.CompletedTask;
        }

        public object BindModel(ModelBindingContext bindingContext)
        {
            // For a model named "pair", this reads "pair.OutputValue" and, below, "pair.Name".
            string Valuekey = string.Format("{0}.OutputValue", bindingContext.ModelName);
            ValueProviderResult valueResult = bindingContext.ValueProvider.GetValue(Valuekey);

            string Namekey = string.Format("{0}.Name", bindingContext.ModelName);
            ValueProviderResult valName = bindingContext.ValueProvider.GetValue(Namekey);

            // Both sub-keys must be present, otherwise nothing is bound; an empty value still
            // counts as present.
            if (valueResult == ValueProviderResult.None || valName == ValueProviderResult.None)
                return null;

            // Only the first OutputValue is parsed, while the Name comes from ToString, which
            // joins repeated values with commas.
            object parsed = ParseDate(valueResult.FirstValue);
            DataPair retVal = new DataPair
            {
                Name = valName.ToString(),
                OutputValue = parsed
            };
            return retVal;
        }

        /// <summary>
        /// Non-string and empty values are returned unchanged; only strings that match the pattern
        /// go on to a parse attempt.
        /// </summary>
        public object ParseDate(object value)
        {
            string stringValue = value as string;
            if (!String.IsNullOrEmpty(stringValue))
            {
                bool ISODateMatch = Regex.IsMatch(stringValue, ISODateRegex);
                if (ISODateMatch){ 
                    return ProcessDateStrings(stringValue);
                }
            }
            return value;
        }

        private static object ProcessDateStrings(string match)
        {
            DateTime matchValue = DateTime.MinValue;
            // TryParse uses the current culture; text that matches the pattern but does not parse
            // is returned as the original string.
            if (DateTime.TryParse(match, out matchValue))
            {
                return matchValue;
            }
            return match;
        }
    }
}

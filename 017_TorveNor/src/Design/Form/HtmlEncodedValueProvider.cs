/*
 * Wraps another Json.NET value provider so that values read through it come out HTML-encoded; it
 * supports reading only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Serialization;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// a value provider that will wrap a string in  an HtmlEncodedString 
    /// so that the serializer does not encode it
    /// </summary>
    public class HtmlEncodedValueProvider : IValueProvider
    {
        private readonly IValueProvider provider;
        public HtmlEncodedValueProvider(IValueProvider provider)
        {
            this.provider = provider;
        }

        public object GetValue(object target)
        {
            object result = provider.GetValue(target);
            // A string such as "a<b" becomes "a&lt;b"; a string sequence is encoded lazily,
            // element by element, each time it is enumerated; null and other values pass through
            // unchanged.
            if (result is string || result is IEnumerable<string>)
            {
                if (result is string)
                    result = HttpUtility.HtmlEncode(result as string);
                else if (result is IEnumerable<string>)
                    result = (result as IEnumerable<string>).Select(s => HttpUtility.HtmlEncode(s));
            }
            return result;
        }

        public void SetValue(object target, object value)
        {
            // Writing throws, so deserializing a member through this provider fails.
            throw new NotSupportedException();
        }
    }
}

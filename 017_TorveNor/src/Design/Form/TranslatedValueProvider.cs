/*
 * Wraps another Json.NET value provider so that string and string-sequence property values are
 * translated during serialization. Other values pass through unchanged.
 */
using TorveNor.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Welnotec.Components;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form
{
    public class TranslatedValueProvider : IValueProvider
    {
        private readonly IValueProvider provider;

        public TranslatedValueProvider(IValueProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Writing is not supported, so this wrapper is only usable where values are read, as when
        /// serializing.
        /// </summary>
        public void SetValue(object target, object value)
        {
            throw new System.NotSupportedException();
        }

        public object GetValue(object target)
        {
            var value = provider.GetValue(target);

            // Null and any other value that is neither a string nor a sequence of strings are
            // returned exactly as the inner provider gave them.
            if (value is string
                || value is IEnumerable<string>)
            {
                var translate = true;

                // Targets that do not implement ITranslate are always translated. Those that do
                // can turn translation off through their Translate flag.
                if (target is ITranslate translatableTarget)
                {
                    translate = translatableTarget.Translate;
                }

                if (translate)
                {
                    switch (value)
                    {
                        case string stringValue:
                            value = TranslationServiceHelper.GetMyTranslatedText(stringValue, true);
                            break;

                        case IEnumerable<string> collectionValue:
                            // Select is lazy, so each item is translated only when the serializer
                            // enumerates the resulting sequence.
                            value = collectionValue.Select(s => TranslationServiceHelper.GetMyTranslatedText(s, true));
                            break;
                    }
                }
            }

            return value;
        }
    }
}

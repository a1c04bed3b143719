using System;
using System.Collections;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Text shown to users for values: an enum value by its Description attribute or its name, a
    /// list as its items' texts joined with ", ", anything else by ToString.
    /// </summary>
    public static class DisplayTextUtils
    {
        /// <summary>
        /// Null when the value is not one of the enum's declared values.
        /// </summary>
        public static string GetTextForEnum(this Enum value)
        {
            if (value == null)
            {
                return null;
            }
            return EnumEditorAttribute.GetEnumDescription(value);
        }

        /// <summary>
        /// defaultValue is returned when the value gives no text: null, or an empty text.
        /// </summary>
        public static string GetTextForValue(object value, string defaultValue = null)
        {
            string text = GetText(value);
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }

        private static string GetText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Enum)
            {
                return GetTextForEnum((Enum)value);
            }
            if (value is string)
            {
                return (string)value;
            }
            if (value is IEnumerable)
            {
                List<string> texts = new List<string>();
                foreach (object item in (IEnumerable)value)
                {
                    texts.Add(GetText(item) ?? string.Empty);
                }
                return string.Join(", ", texts);
            }
            return value.ToString();
        }
    }
}

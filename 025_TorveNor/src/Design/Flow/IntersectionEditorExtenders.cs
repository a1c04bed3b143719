/*
 * Converts between the text typed into an intersection editor and input mappings.
 * SetInputMappingValueFromString parses text by the mapped data's native type and either updates
 * the given mapping or returns a new one. GetStringValueForIntersectionEditor turns a mapping back
 * into text, and GetNameForIntersectionEditor describes a type, listing its choices when its
 * editor offers a fixed set. ConvertToNativeType is a separate parser that uses the user's culture
 * and reports failures as null instead of throwing. The methods share no state; several of them
 * look up editors in DefaultEditorRegistry.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.Flow
{
    public static class IntersectionEditorExtenders
    {
        /// <summary>
        /// Takes the given string and sets an input mapping of the needed type with that value.
        /// </summary>
        public static IInputMapping SetInputMappingValueFromString(this IInputMapping mapping, string newValue, DataDescription mappedData)
        {
            // A select mapping stores the raw text as its data path without parsing it, and the
            // same instance is returned.
            if (mapping is SelectValueInputMapping select)
            {
                select.DataPath = newValue;
                return select;
            }
            // If no branch below fills value, it stays null and the check after the parsing
            // throws.
            object value = null;
            bool isDateTime = false;

            // Only single values of a QuameVex type are parsed, so list data and other types
            // always end in the exception.
            if (!mappedData.IsList
                && mappedData.Type is TorveNor.Design.Flow.Mapping.QuameVex)
            {
                var nativeType = mappedData.Type.GetNativeType();
                if (nativeType == typeof(string))
                {
                    value = newValue;
                }
                else if (nativeType == typeof(bool))
                {
                    // The comparison ignores case, so "True" gives true, while "yes" or null gives
                    // false.
                    value = (newValue ?? string.Empty).ToLower() == "true";
                }
                else if (nativeType == typeof(int))
                {
                    // Empty or null text makes Parse throw a FormatException here, before the
                    // parse-failure check is reached.
                    value = int.Parse(newValue ?? string.Empty);
                }
                else if (nativeType == typeof(long))
                {
                    value = long.Parse(newValue ?? string.Empty);
                }
                else if (nativeType == typeof(float))
                {
                    value = float.Parse(newValue ?? string.Empty);
                }
                else if (nativeType == typeof(double))
                {
                    value = double.Parse(newValue ?? string.Empty);
                }
                else if (nativeType == typeof(decimal))
                {
                    value = decimal.Parse(newValue ?? string.Empty);
                }
                else if (nativeType == typeof(DateTime))
                {
                    string newValueString = newValue ?? string.Empty;
                    // A '#' between the date and the time is turned into the ISO 'T' separator
                    // before parsing.
                    value = DateTime.Parse(newValueString.Replace("#", "T"));
                    // Any non-zero time of day counts as a date with time; a value at exactly
                    // midnight is treated as a date only.
                    isDateTime = Math.Abs(((DateTime)value).TimeOfDay.TotalMilliseconds) > double.Epsilon;
                }
                else
                {
                    // Other types are converted only when their registered editor edits them as
                    // strings.
                    var editor = DefaultEditorRegistry.GetEditorForType(mappedData.Type.GetNativeType());
                    if (editor != null && editor.TypeOverride == typeof(string))
                    {
                        value = editor.Convert(mappedData.Type.GetNativeType(), newValue);
                    } 
                }
            }
            if (value == null) throw new BusinessRuleException("Could not parse '" + newValue + "' into a known value.");
            // An existing constant mapping keeps its identity and takes any value, dates included.
            if (mapping is ConstantInputMapping constant)
            {
                constant.Value = value;
            } else if (value is DateTime && isDateTime && mapping is DateTimeInputMapping dateTime)
            {
                var mappedDT = (DateTime)value;
                dateTime.Value = mappedDT;
            }
            else if (value is DateTime && !isDateTime && mapping is DateInputMapping date)
            {
                var mappedDT = (DateTime)value;
                date.Value = mappedDT;
            }
            else if (value is DateTime)
            {
                IInputMapping mappedType;
                if (!isDateTime)
                {
                    mappedType = new DateInputMapping { Value = (DateTime)value };
                }
                else
                {
                    mappedType = new DateTimeInputMapping { Value = (DateTime)value };
                }
                mapping = mappedType;
                // The new mapping copies the type name, list flag and name from the mapped data.
                mapping.InputDataTypeName = mappedData?.Type?.Name;
                mapping.InputDataIsList = mappedData?.IsList ?? false;
                mapping.InputDataName = mappedData?.Name ?? string.Empty;
            }
            else
            {
                var mappedType = new ConstantInputMapping() { Value = value };
                mappedType.InputDataTypeName = mappedData?.Type?.Name;
                mappedType.InputDataIsList = mappedData?.IsList ?? false;
                mappedType.InputDataName = mappedData?.Name ?? string.Empty;
                mapping = mappedType;
            }
            return mapping;
        }

        /// <summary>
        /// Converts editor text to a value of the native type, reading numbers and dates in the
        /// current user's culture. Empty text gives the type's default (now for a date); text that
        /// does not parse gives null, except for bool, where anything but "true" is false. The
        /// flag tells whether a date carries a time of day.
        /// </summary>
        public static (object value, bool dateContainsTime) ConvertToNativeType(string value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            // Null text becomes an empty string.
            if (type == typeof(string))
                return (value ?? string.Empty, false);
            if (type == typeof(bool))
                return (string.Equals(value?.Trim(), "true", StringComparison.OrdinalIgnoreCase), false);

            // With no current user context, the thread's current culture is used.
            var culture = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent()?.GetUserCulture() ?? System.Globalization.CultureInfo.CurrentCulture;
            // Nullable types are unwrapped, so int? is parsed as int.
            var nativeType = Nullable.GetUnderlyingType(type) ?? type;
            if (nativeType == typeof(DateTime))
            {
                // Empty date text gives the current time, and the flag says it has a time.
                if (string.IsNullOrWhiteSpace(value))
                    return (DateTime.Now, true);
                if (!DateTime.TryParse(value.Replace("#", "T"), culture, System.Globalization.DateTimeStyles.None, out DateTime date))
                    return (null, false);
                return (date, date.TimeOfDay != TimeSpan.Zero);
            }
            if (string.IsNullOrWhiteSpace(value))
                return (nativeType.IsValueType ? Activator.CreateInstance(nativeType) : null, false);
            if (nativeType.IsEnum)
                return (Enum.TryParse(nativeType, value, true, out object enumValue) ? enumValue : null, false);
            try
            {
                // Parsing uses the culture, e.g. "1,5" becomes 1.5 as a double under a culture
                // with a decimal comma.
                return (Convert.ChangeType(value, nativeType, culture), false);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return (null, false);
            }
        }

        public static string GetNameForIntersectionEditor(this DecisionsType type, bool isArray)
        {
            // Only single values whose editor is a select-string editor are described by their
            // choices.
            if (type is QuameVex
                && !isArray
                && DefaultEditorRegistry.GetEditorForType(type.GetNativeType()) is SelectStringEditorAttribute editor)
            {
                // Get out the possible values.
                var wrapped = new Tuple<object>(DataUtilities.CreateInstance(type, false));
                var info = new TorveNor.Design.Properties.MemberInformation(wrapped.GetType().GetProperty("Item1"));
                info.MemberType = (QuameVex)type;
                var data = editor.GetEditorData(wrapped, info);
                if (data.ContainsKey("values"))
                {
                    // For choices "a" and "b" this returns "ENUM:a,b".
                    return "ENUM:" + string.Join(",", (string[])data["values"]);
                }
            }
            // Otherwise the type's text is used, with "[]" added for arrays, or "n/a" when there
            // is no type.
            return (type?.ToString() ?? "n/a") + (isArray ? "[]" : "");
        }

        public static string GetStringValueForIntersectionEditor(this IInputMapping mapping, DecisionsType type = null, bool isArray = false)
        {
            if (mapping is ConstantInputMapping constant
                && type is QuameVex
                && !isArray)
            {
                var editor = DefaultEditorRegistry.GetEditorForType(type.GetNativeType());
                if (editor != null && editor.TypeOverride == typeof(string))
                {
                    // The editor's string form is returned; a null or non-string result shows as
                    // "[no value]".
                    return editor.Convert(editor.TypeOverride, constant.Value) as string ?? "[no value]";
                }
                else if (type.GetNativeType() == typeof(double)
                    || type.GetNativeType() == typeof(float)
                    || type.GetNativeType() == typeof(decimal))
                {
                    object constantValue = constant.Value;
                    // Floating-point and decimal constants are formatted in the current culture.
                    var stringValue = Convert.ToString(constantValue);
                    return stringValue;
                }
            }
            if (mapping is DateTimeInputMapping dateTime)
            {
                // Both date mappings use the same round-trip format with milliseconds and an
                // offset marker ('Z' for UTC values).
                return dateTime.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffK");
            }
            else if (mapping is DateInputMapping date)
            {
                return date.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffK");
            }
            // Any other mapping falls back to its own ToString, and a null mapping gives "[no
            // mapping]".
            return mapping?.ToString() ?? "[no mapping]";
        }
    }
}

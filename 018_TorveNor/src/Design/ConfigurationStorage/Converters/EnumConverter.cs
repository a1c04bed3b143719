/*
 * Converts enum values to and from their text names, with StringConverter's bytes of that text as
 * the binary form. Reading parses case-insensitively into targetType, after unwrapping a nullable
 * enum to its underlying enum type, so a targetType must be supplied.
 */
using System;
using System.Text;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.ConfigurationStorage.Converters
{
    internal class EnumConverter : WritableTypeConverter
    {
        /// <summary>
        /// Private instance used only for the byte form of the name text.
        /// </summary>
        private StringConverter sc = new StringConverter();

        #region IValueConverter Members

        public object GetValue(byte[] data, DataGraph graph, Type targetType)
        {
            // Case-insensitive parse of the stored name into targetType; a nullable enum is
            // reduced to its enum type first.
            if (targetType != null && targetType.IsGenericType && targetType.IsNullable())
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }
            return Enum.Parse(targetType,(string)sc.GetValue(data,graph,typeof(String)),true);
        }

        public byte[] GetBytes(object data, DataGraph graph)
        {
			return sc.GetBytes(data.ToString(), graph);
        }

        /// <summary>
        /// Null passes through as a null JSON value; otherwise ToString yields the member name.
        /// </summary>
        public string GetJsonString(object data, DataGraph graph)
        {
			if( data == null )
			{
				return null;
			}

            return data.ToString();
        }

        public object GetValueFromJson(string data, DataGraph graph, Type targetType)
        {
            // Nullable?
            if (targetType != null && targetType.IsGenericType && targetType.IsNullable())
            {
                targetType = Nullable.GetUnderlyingType(targetType);
            }
            // With ignoreCase set to true, "red" and "Red" both parse to the same member.
            return Enum.Parse(targetType, data, true);
        }

        #endregion
    }
}

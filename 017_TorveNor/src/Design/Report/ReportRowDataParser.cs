using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Turns one report or query row, held as name/value pairs, into an instance of a data type.
    /// </summary>
    public static class ReportRowDataParser
    {
        /// <summary>
        /// Each pair is written to the member of the same name; with fieldToMemberNames (database
        /// field name to member name) a pair named after a database field goes to its member.
        /// Pairs without a writable member are skipped. A null value leaves a non-nullable value
        /// member at its default and sets any other member to null; other values are converted to
        /// the member's type when they are not of it already.
        /// </summary>
        public static object Parse(DataPair[] data, Type type, Dictionary<string, string> fieldToMemberNames = null)
        {
            object result = Activator.CreateInstance(type);
            foreach (DataPair pair in data ?? new DataPair[0])
            {
                if (pair == null || pair.Name == null)
                {
                    continue;
                }

                string memberName;
                if (fieldToMemberNames == null || !fieldToMemberNames.TryGetValue(pair.Name, out memberName))
                {
                    memberName = pair.Name;
                }

                DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(type, memberName);
                if (accessor == null || !accessor.CanWrite)
                {
                    continue;
                }

                object value = pair.OutputValue;
                Type underlyingType = Nullable.GetUnderlyingType(accessor.DataType) ?? accessor.DataType;
                if (value == null)
                {
                    if (accessor.DataType.IsValueType && Nullable.GetUnderlyingType(accessor.DataType) == null)
                    {
                        continue;
                    }
                    accessor.SetValue(result, null);
                    continue;
                }

                if (!underlyingType.IsInstanceOfType(value))
                {
                    value = underlyingType.IsEnum
                        ? Enum.Parse(underlyingType, value.ToString())
                        : Convert.ChangeType(value, underlyingType, System.Globalization.CultureInfo.InvariantCulture);
                }
                accessor.SetValue(result, value);
            }
            return result;
        }
    }
}

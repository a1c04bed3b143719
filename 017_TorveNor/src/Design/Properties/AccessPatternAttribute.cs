/*
 * Enum editor attribute that limits the access pattern choices to the query match types that suit
 * a given property type name. GetValues delegates to GetQueryMatchForType, which picks a list for
 * strings, dates, booleans or numeric types. For any other name it falls back to every
 * QueryMatchType value.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using System;
using System.Linq;

namespace TorveNor.Design.Properties
{
    public class AccessPatternAttribute : EnumEditorAttribute
    {
        private string fullTypeName;

        /// <summary>
        /// Compared by FullName in GetQueryMatchForType; nullable entries match only the full
        /// Nullable`1 generic type name, not the underlying type's name.
        /// </summary>
        public static Type[] IntTypes = new Type[]
        { typeof(byte), typeof(sbyte), typeof(int), typeof(short), typeof(ushort), typeof(long), typeof(ulong), typeof(uint),
            typeof(byte?), typeof(sbyte?), typeof(int?), typeof(short?), typeof(ushort?), typeof(long?), typeof(ulong?), typeof(uint?)};

        public static Type[] DecimalTypes = new Type[]
        { typeof(Single), typeof(decimal), typeof(double), typeof(Single?), typeof(decimal?), typeof(double?) };

        /// <summary>
        /// Defaults to a dropdown list editor with the label at the top.
        /// </summary>
        public AccessPatternAttribute(string fullTypeName)
            : this(fullTypeName, SelectStringEditorType.DropdownList)
        {
        }

        public AccessPatternAttribute(string fullTypeName, SelectStringEditorType editorType, bool labelAtTop = true)
            : base(editorType, labelAtTop)
        {
            this.fullTypeName = fullTypeName;
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            return GetQueryMatchForType(this.fullTypeName);
        }

        public static string[] GetQueryMatchForType(string fullTypeName)
        {
            // The type checks are independent ifs, but their name sets do not overlap, so at most
            // one list is chosen. For example, "System.Int32" is in IntTypes and gives the eight
            // numeric match types, while "System.Guid" matches nothing and gets every enum value.
            QueryMatchType[] type = null;

            if (fullTypeName == typeof(string).FullName)
            {
                type = GetQueryMatchForString();
            }

            // The Date check uses the Date type from TorveNor.Data.DataTypes, not DateTime.
            if (fullTypeName == typeof(DateTime).FullName
                || fullTypeName == typeof(DateTime?).FullName
                || fullTypeName == typeof(Date).FullName)
            {
                type = GetQueryMatchForDateTime();
            }

            if (fullTypeName == typeof(bool).FullName
                || fullTypeName == typeof(bool?).FullName)
            {
                type = GetQueryMatchForBool();
            }

            // Count(...) > 0 only tests whether any entry's FullName equals the name; integer and
            // decimal types share one list.
            if (IntTypes.Count(t => t.FullName == fullTypeName) > 0 || DecimalTypes.Count(t => t.FullName == fullTypeName) > 0)
            {
                type = GetQueryMatchForNumber();
            }

            // Covers names with no match, null included; the fallback lists all enum values in
            // Enum.GetValues order.
            if (type == null || type.Length == 0)
            {
                return Enum.GetValues(typeof(QueryMatchType)).Cast<QueryMatchType>().Select(x => x.ToString()).ToArray();
            }

            return type.Select(s => s.ToString()).ToArray();
        }

        /// <summary>
        /// Strings get text matches such as Contains and StartsWith but no ordering comparisons.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForString()
        {
            return new QueryMatchType[]
                {
                QueryMatchType.Equals,
                QueryMatchType.DoesNotEqual,
                QueryMatchType.Contains,
                QueryMatchType.IsNotNull,
                QueryMatchType.IsNull,
                QueryMatchType.StartsWith,
                QueryMatchType.EndsWith,
                QueryMatchType.DoesNotContain,
                QueryMatchType.DoesNotEndWith,
                QueryMatchType.DoesNotStartWith
                };
        }

        /// <summary>
        /// Dates get ordering comparisons but no text matches.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForDateTime()
        {
            return new QueryMatchType[]
                {
                QueryMatchType.Equals,
                QueryMatchType.DoesNotEqual,
                QueryMatchType.IsNotNull,
                QueryMatchType.IsNull,
                QueryMatchType.GreaterThanOrEqualTo,
                QueryMatchType.LessThanOrEqualTo,
                QueryMatchType.GreaterThan,
                QueryMatchType.LessThan
                };
        }

        /// <summary>
        /// Booleans get no inequality or ordering matches, only null checks and Equals.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForBool()
        {
            return new QueryMatchType[]
            {
                QueryMatchType.IsNotNull,
                QueryMatchType.IsNull,
                QueryMatchType.Equals
            };
        }

        private static QueryMatchType[] GetQueryMatchForNumber()
        {
            return new QueryMatchType[]
                {
                QueryMatchType.Equals,
                QueryMatchType.DoesNotEqual,
                QueryMatchType.GreaterThanOrEqualTo,
                QueryMatchType.LessThanOrEqualTo,
                QueryMatchType.GreaterThan,
                QueryMatchType.LessThan,
                QueryMatchType.IsNotNull,
                QueryMatchType.IsNull
                };
        }
    }
}

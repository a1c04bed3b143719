/*
 * Supplies the enum editor with the query match types that suit a property's data type, chosen
 * from the full type name given at construction. GetValues delegates to the static
 * GetQueryMatchForType, which compares that name with string, date, bool, integer and decimal type
 * names and picks a fixed subset of match types. A name that matches none of them gets every
 * QueryMatchType value. Results are returned as the enum members' names, in the order each list
 * declares them.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.TypeLoading;
using TorveNor.Design.Serialization;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Web;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// An editor type for query match selections
    /// </summary>
    public class AccessPatternAttribute : EnumEditorAttribute
    {
        /// <summary>
        /// Compared by exact string equality with Type.FullName, so it must be the
        /// namespace-qualified name, for example "System.String".
        /// </summary>
        private string fullTypeName;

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
        /// <summary>
        /// Ignores target and member; the offered values depend only on the type name.
        /// </summary>
        protected override string[] GetValues(object target, MemberInformation member)
        {
            return GetQueryMatchForType(fullTypeName);
        }

        /// <summary>
        /// The checks are separate ifs, but the type sets are disjoint, so at most one branch
        /// assigns values; nullable types match only through their own FullName string.
        /// </summary>
        public static string[] GetQueryMatchForType(string fullTypeName)
        {
            QueryMatchType[] values = null;
            if (fullTypeName == (typeof(string).FullName))
            {
                values = GetQueryMatchForString();
            }
            if (fullTypeName == (typeof(System.DateTime).FullName) || fullTypeName == (typeof(System.DateTime?).FullName) || fullTypeName == typeof(Date).FullName)
            {
                values = GetQueryMatchForDateTime();
            }
            if (fullTypeName == (typeof(bool).FullName) || fullTypeName == (typeof(bool?).FullName))
            {
                values = GetQueryMatchForBool();
            }
            // Count greater than zero acts as an any-match against both numeric type tables.
            if(IntTypes.Count(t => t.FullName == fullTypeName) > 0 ||
                DecimalTypes.Count(t => t.FullName == fullTypeName) > 0)
            {
                values = GetQueryMatchForNumber();
            }
            
            // values stays null when no branch matched, which sends the call to the fallback
            // below.
            if (values != null && values.Length > 0)
            {
                return values.Select(s => s.ToString()).ToArray();
            }
            // For example "System.Guid" matches no branch and receives all QueryMatchType names in
            // declaration order.
            return ((QueryMatchType[])(Enum.GetValues(typeof(QueryMatchType)))).Select(x => x.ToString()).ToArray();
        }

        /// <summary>
        /// Strings get equality, null checks and the positive and negated text matches: ten types
        /// in all.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForString()
        {
            return (new QueryMatchType[] { QueryMatchType.Equals,
                                           QueryMatchType.DoesNotEqual,
                                           QueryMatchType.Contains,
                                           QueryMatchType.IsNotNull,
                                           QueryMatchType.IsNull,
                                           QueryMatchType.StartsWith,
                                           QueryMatchType.EndsWith,
                                           QueryMatchType.DoesNotContain,
                                           QueryMatchType.DoesNotEndWith,
                                           QueryMatchType.DoesNotStartWith });
        }

        /// <summary>
        /// Dates get equality, null checks and ordering comparisons, with no text matching.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForDateTime()
        {
            return (new QueryMatchType[] { QueryMatchType.Equals,
                                           QueryMatchType.DoesNotEqual,
                                           QueryMatchType.IsNotNull,
                                           QueryMatchType.IsNull,
                                           QueryMatchType.GreaterThanOrEqualTo,
                                           QueryMatchType.LessThanOrEqualTo,
                                           QueryMatchType.GreaterThan,
                                           QueryMatchType.LessThan});
        }

        /// <summary>
        /// Booleans get only the two null checks and Equals.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForBool()
        {
            return (new QueryMatchType[] { QueryMatchType.IsNotNull,
                                           QueryMatchType.IsNull,
                                           QueryMatchType.Equals });
        }

        /// <summary>
        /// Same eight types as dates in a different order, which the returned names keep.
        /// </summary>
        private static QueryMatchType[] GetQueryMatchForNumber()
        {
            return (new QueryMatchType[] { QueryMatchType.Equals,
                                           QueryMatchType.DoesNotEqual,
                                           QueryMatchType.GreaterThanOrEqualTo,
                                           QueryMatchType.LessThanOrEqualTo,
                                           QueryMatchType.GreaterThan,
                                           QueryMatchType.LessThan,
                                           QueryMatchType.IsNotNull,
                                           QueryMatchType.IsNull});
        }

        /// <summary>
        /// Integer types in plain and nullable form; as a public non-readonly field, changes to it
        /// alter which names are treated as numbers.
        /// </summary>
        public static System.Type[] IntTypes = new System.Type[]
        {
            typeof(byte), typeof(sbyte), typeof(int), typeof(short), typeof(ushort), typeof(long), typeof(ulong), typeof(uint),
            typeof(System.Nullable<byte>), typeof(System.Nullable<sbyte>), typeof(System.Nullable<int>), typeof(System.Nullable<short>), typeof(System.Nullable<ushort>), typeof(System.Nullable<long>), typeof(System.Nullable<ulong>), typeof(System.Nullable<uint>)
        };
        /// <summary>
        /// float, decimal and double, plain and nullable, share the number list with the integer
        /// types.
        /// </summary>
        public static System.Type[] DecimalTypes = new System.Type[]
        {
            typeof(float), typeof(decimal), typeof(double), typeof(System.Nullable<float>), typeof(System.Nullable<decimal>), typeof(System.Nullable<double>)
        };
        
    }
}

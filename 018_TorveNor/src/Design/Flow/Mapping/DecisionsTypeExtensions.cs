/*
 * Extension methods on DecisionsType that check whether a runtime value fits a type, resolve the
 * type's native .NET Type and its full name, and format a display name with an optional array
 * suffix.
 */
using System;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Types;
using ExpressionParsing;
using ExpressionParsing.TypeDescriptors;

namespace TorveNor.Design.Flow.Mapping
{
    public static class DecisionsTypeExtensions
    {
        public static bool CanAssignValue(this DecisionsType type, object value)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            // A null value fits every type except a QuameVex whose native type is a value type.
            // For example, a QuameVex over int returns false, and a QuameVex over string returns
            // true.
            if (value == null)
                return !(type is QuameVex) || !(type as QuameVex).ToNativeType().IsValueType;

            // For a DynamicObject, the type it reports through GetDataType(true) is checked
            // instead of its runtime class.
            if (value is DynamicObject)
            {
                var inputDataType = (value as DynamicObject).GetDataType(true);
                return SelveNo.IsAssignableFrom(type, inputDataType);
            }
            return SelveNo.IsAssignableFrom(type, value.GetType());
        }

        [Obsolete("Use 'new QuameVex(Type type)' instead. You'll have to find your own type.")]
        public static DecisionsType GetNativeType(this string typeName)
        {
            return string.IsNullOrEmpty(typeName) ? null : QuameVex.Create(TypeUtilities.FindTypeByFullName(typeName));
        }

        /// <summary>
        /// Returns an empty string instead of null when no native type can be resolved.
        /// </summary>
        public static string GetNativeTypeName(this DecisionsType type)
        {
            var nativeType = type.GetNativeType();
            return nativeType == null ? string.Empty : nativeType.FullName;
        }

        public static Type GetNativeType(this DecisionsType type)
        {
            return SelveNo.GetNativeType(type);
        }

        /// <summary>
        /// A null type is formatted as an empty name. For example, with isList true a type printing
        /// "Order" gives "Order[]", and a null type gives "[]".
        /// </summary>
        public static string FormatName(this DecisionsType type, bool isList)
        {
            var typeName = type != null ? type.ToString() : string.Empty;
            return isList ? string.Format("{0}[]", typeName) : typeName;
        }
    }
}

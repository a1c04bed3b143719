/*
 * Extension methods on DecisionsType that check whether a runtime value can be assigned to a type,
 * resolve a type name or a DecisionsType to a CLR Type, and format a type's name with a list
 * suffix.
 */
using System;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    public static class DecisionsTypeExtensions
    {
        /// <exception cref="ArgumentNullException">type is null.</exception>
        public static bool CanAssignValue(this DecisionsType type, object value)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // A null value fits any type except a QuameVex that resolves to a CLR value type; a
            // QuameVex that cannot be resolved, or any other DecisionsType, accepts null.
            if (value == null)
            {
                return !(type is QuameVex) || (type as QuameVex).ToNativeType() == null ||
                       !(type as QuameVex).ToNativeType().IsValueType;
            }

            var valueType = value.GetType();
            // DynamicObject values are checked by the DecisionsType they report rather than by
            // their CLR class.
            if (value is DynamicObject)
            {
                var valueDecisionsType = (value as DynamicObject).GetDataType(true);
                return type.IsAssignableFrom(valueDecisionsType);
            }
            else
            {
                return type.IsAssignableFrom(value.GetType());
            }
        }






    

        [Obsolete("Use 'new QuameVex(Type type)' instead. You'll have to find your own type.")]
        public static DecisionsType GetNativeType(this string typeName)
        {
            // Null or empty names give null; otherwise the call goes through QuameVex.Create, so
            // the cached instance for that CLR type is returned.
            if (!string.IsNullOrEmpty(typeName))
            {
                return QuameVex.Create(TypeUtilities.FindTypeByFullName(typeName, true));
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string, not null, when the type cannot be resolved.
        /// </summary>
        public static string GetNativeTypeName(this DecisionsType type)
        {
            Type theType = type.GetNativeType();
            if (theType != null)
            {
                return theType.FullName;
            }
            else
            {
                return string.Empty;
            }
        }

        public static Type GetNativeType(this DecisionsType type)
        {
            return SelveNo.GetNativeType(type);
        }

        /// <summary>
        /// Example: a QuameVex for System.String with isList true formats as "String[]"; a null
        /// type gives "" or "[]".
        /// </summary>
        public static string FormatName(this DecisionsType type, bool isList)
        {
            string ret = type != null ? type.ToString() : string.Empty;
            if (!isList)
            {
                return ret;
            }

            return $"{ret}[]";
        }
    }
}

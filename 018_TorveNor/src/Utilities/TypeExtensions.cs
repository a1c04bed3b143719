/*
 * Reflection helpers on Type. IsNullable detects Nullable<T>. GetInnerType strips one array level
 * and then one Nullable wrapper, so int?[] gives int. GetDefaultValue gives a zeroed instance for
 * non-nullable value types and null for everything else.
 */
using System;

namespace TorveNor.Utilities
{
    public static class TypeExtensions
    {
        public static bool IsNullable(this Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static Type GetInnerType(this Type type)
        {
            Type innerType = type.IsArray ? type.GetElementType() : type;
            if (innerType.IsNullable())
                innerType = innerType.GetGenericArguments()[0];
            return innerType;
        }

        public static object GetDefaultValue(this Type type)
        {
            if (type.IsValueType && !type.IsNullable())
                return Activator.CreateInstance(type);
            return null;
        }
    }
}

/*
 * Reflection helpers for nullability, default values and whether one type's values can be
 * converted to another. IsConvertibleTo memoizes CheckConvertibility in a shared SyncDictionary
 * keyed by the types' full names, so each pair is probed once per process. The probe may construct
 * a source instance and call an IConvertible method on it.
 */
using System;

using TorveNor.Utilities.Data;

using System.Linq;

using Newtonsoft.Json.Linq;
using System.Reflection;

namespace TorveNor.Utilities
{
    public static class TypeExtensions
    {
        private static Log Log = new Log(typeof(TypeExtensions));

        /// <summary>
        /// Keys are FullName strings, so same-named types from different assemblies share one
        /// cached answer.
        /// </summary>
        private static readonly SyncDictionary<(string sourceType, string targetType), bool> ConvertibleTypesCache = new SyncDictionary<(string sourceType, string targetType), bool>();


        public static bool IsNullable(this Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);

        public static bool CanBeNull(this Type type) => !type.IsValueType || IsNullable(type);

        /// <summary>
        /// Unwraps one array level, then Nullable. For example, int?[] gives int, and int[][] gives
        /// int[].
        /// </summary>
        public static Type GetInnerType(this Type type)
        {
            var t = type.IsArray ? type.GetElementType() : type;

            if (IsNullable(t)) t = t.GetGenericArguments()[0];

            return t;
        }

        /// <summary>
        /// Value types other than Nullable get a fresh zeroed instance, such as 0 for int;
        /// reference types and Nullable get null.
        /// </summary>
        public static object GetDefaultValue(this Type type) => type.IsValueType && !IsNullable(type) ? Activator.CreateInstance(type) : null;

        public static bool IsConvertibleTo(this Type sourceType, Type targetType)
        {
            var key = (sourceType.FullName, targetType.FullName);

            // On a miss, the assignment expression stores the computed flag and returns it in one
            // step.
            return ConvertibleTypesCache.ContainsKey(key) ? ConvertibleTypesCache[key] : (ConvertibleTypesCache[key] = CheckConvertibility(sourceType, targetType));
        } // IsConvertibleTo

        private static bool CheckConvertibility(Type sourceType, Type targetType)
        {
            //source can always be converted to String
            if (targetType == typeof(string)) return true;

            //does the targetType implement IConvertible?
            if ((typeof(IConvertible)).IsAssignableFrom(targetType) && (typeof(IConvertible)).IsAssignableFrom(sourceType))
            {
                //can we instantiate the sourceType?
                if (sourceType.IsInstantiable())
                {
                    // Calls IConvertible.To<TargetName>(null) on a default source instance. For
                    // example, int to DateTime calls ToDateTime on 0, which throws
                    // InvalidCastException wrapped by Invoke, so the answer is false. A target
                    // with no matching To method falls through to the assignability check.
                    try
                    {
                        //can we convert?
                        var conversionMethod = typeof(IConvertible).GetMethod("To" + targetType.Name);
                        if (conversionMethod != null)
                        {
                            conversionMethod.Invoke(Activator.CreateInstance(sourceType), new object[] { null });
                            return true;
                        }
                    }
                    catch (TargetInvocationException tie) when(tie.InnerException is InvalidCastException)
                    {
                        //Conversion not possible - do nothing
                        return false;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are logged and reported as not convertible, and
                        // IsConvertibleTo caches that false.
                        Log.Error(ex, $"Error checking convertibility from '{sourceType}' to '{targetType}'");
                        return false;
                    }
                }
            }

            // Fallback is plain assignability, for example a derived class to its base class.
            return targetType.IsAssignableFrom(sourceType);
        } // CheckConvertibility

        /// <summary>
        /// Value types always count as instantiable, because Activator.CreateInstance builds them
        /// without a declared parameterless constructor.
        /// </summary>
        public static bool IsInstantiable(this Type type) => type != null && (type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType);
    }
}

/*
 * Reflection helpers that classify types as nullable, numeric, simple or system, and convert
 * between nullable and inner forms. IsConvertibleTo memoizes CheckConvertibility in a shared
 * SyncDictionary keyed by the two full type names, so later calls for the same pair read the
 * cache.
 */
using System;
using System.Reflection;
using System.Linq;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
	public static class TypeExtensions
	{
		public static bool IsNullable(this Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		public static bool CanBeNull(this Type type)
		{
			return !type.IsValueType || type.IsNullable();
		}

		/// <summary>
		/// Unwraps at most one array level, then one Nullable level: int?[] gives int, int[] gives
		/// int, and List&lt;int&gt; is returned unchanged.
		/// </summary>
		public static Type GetInnerType(this Type type)
		{
			var result = type.IsArray ? type.GetElementType() : type;
			if (result.IsNullable())
			{
				result = result.GetGenericArguments()[0];
			}

			return result;
		}

		public static object GetDefaultValue(this Type type)
		{
			if (type.IsValueType && (!type.IsNullable()))
                return Activator.CreateInstance(type);

			return null;
		}

		public static bool IsSystemType(this Type type)
		{
			// A null type gives false; the prefix test accepts any namespace beginning "System",
			// e.g. System.Collections.Generic.
			return type?.Namespace == "System" || type?.Namespace?.StartsWith("System") == true;
		}

		/// <summary>
		/// The type is normalized to its underlying type first, so int and int? both give int?,
		/// while reference types come back unchanged.
		/// </summary>
		public static Type MakeNullableType(this Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type.IsValueType)
				return typeof(Nullable<>).MakeGenericType(type);
			else
				return type;
		}

		public static bool IsNumeric(this Type type)
		{
			return TypeUtilities.AllNumericTypes.Any( t => t == type);
		}

		/// <summary>
		/// Any value type passes, so user-defined structs count as simple too.
		/// </summary>
		public static bool IsSimpleType(this Type type) {
			return 
				type == typeof(string) ||
				type.IsPrimitive ||
				type.IsValueType ||
				type == typeof(DateTime) ||
				type == typeof(TimeSpan) ||
				type.IsEnum;
		}

		public static bool IsRealNumeric(this Type type)
		{
			return type == typeof(decimal) ||
				   type == typeof(Single) ||
				   type == typeof(double);
		}

		public static bool IsConvertibleTo(this Type sourceType, Type targetType)
		{
			var key = (sourceType.FullName, targetType.FullName);

			if (ConvertibleTypesCache.ContainsKey(key))
				return ConvertibleTypesCache[key];

			return ConvertibleTypesCache[key] = CheckConvertibility(sourceType, targetType);
		}

		private static bool CheckConvertibility(Type sourceType, Type targetType)
		{
			if (targetType == typeof(string)) return true;

			// Conversion is tested by calling IConvertible's "To" + target name method, e.g.
			// ToInt32, on a default source instance with a null provider. An InvalidCastException
			// gives false, other errors are logged and also give false, and a missing method falls
			// through to the assignability check.
			if (typeof(IConvertible).IsAssignableFrom(targetType) && typeof(IConvertible).IsAssignableFrom(sourceType) && sourceType.IsInstantiable()) //sourceType gets checked for instantiable as some rules may pass a null value, so if we still want to check convert ability we need to instantiate a blank one by type
			{
				try
				{
					var invokeMethod = typeof(IConvertible).GetMethod("To" + targetType.Name);
					if(invokeMethod != null)
					{
						invokeMethod.Invoke(Activator.CreateInstance(sourceType), new object[1]);
						return true;
					}
				}
				catch (TargetInvocationException e) when (e.InnerException is InvalidCastException)
				{
					return false;
				}
				catch (Exception ex) 
				{
					Log.Error(ex, $"Error checking convertibility from '{sourceType}' to '{targetType}'");
					return false;
				}
			}

			return targetType.IsAssignableFrom(sourceType);
		}

		public static bool IsInstantiable(this Type type)
		{
			// A public parameterless constructor or any value type counts; null gives false.
			return type != null && (type.GetConstructor(new Type[0]) != null || type.IsValueType);
		}

        static Log Log = new Log(typeof(TypeExtensions));

        static readonly SyncDictionary<(string, string), bool> ConvertibleTypesCache = new SyncDictionary<(string, string), bool>();
    }
}

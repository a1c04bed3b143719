/*
 * Numeric editor that registers "default:digits" and tells the client which numeric kind the
 * member holds. GetEditorData unwraps Nullable<T> and looks the type up in a shared table of
 * eleven primitive numeric types. It then adds the nullability, auto-submit and placeholder
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties
{
	public class NumericEditorAttribute : PropertyEditorDataProviderAttribute
	{
		/// <summary>
		/// Kept nullable so GetEditorData sends autoSubmit only when it was set; the property reads
		/// false when unset.
		/// </summary>
		private bool? autoSubmitValue;
		private bool? isNullable;

		static NumericEditorAttribute()
		{
			IntersectionContextProvider.AddAllowedEditor("default:digits");
		}

		public NumericEditorAttribute()
            : base("default:digits")
		{
		}

		public bool AutoSubmitValue
		{
			get { return this.autoSubmitValue.GetValueOrDefault(); }
			set { this.autoSubmitValue = value; }
		}

		public bool IsNullable
		{
			get { return this.isNullable.GetValueOrDefault(); }
			set { this.isNullable = value; }
		}

		public string Placeholder { get; set; }

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			// Nullable<T> is reduced to T first, so int? and int both give Int32. A type not in
			// the table, such as string, leaves NumericType out.
			NumericEditorType? numericType = NumericEditorAttribute.GetNumericEditorType(Nullable.GetUnderlyingType((Type)member.MemberType) ?? (Type)member.MemberType);

			if (numericType != null)
				data["NumericType"] = (int)numericType;

			data["NullableType"] = IsNullable;

			if (autoSubmitValue != null)
				data["autoSubmit"] = autoSubmitValue.Value;

			if (!string.IsNullOrWhiteSpace(Placeholder)){
				data["placeholder"] = Placeholder;
			}

			return data;
		}

		static Dictionary<Type, NumericEditorType> typeToNumericTypeDict = new Dictionary<Type, NumericEditorType>()
		{
		    { typeof(sbyte), NumericEditorType.SByte },
		    { typeof(byte), NumericEditorType.Byte },
		    { typeof(short), NumericEditorType.Int16 },
		    { typeof(int), NumericEditorType.Int32 },
		    { typeof(long), NumericEditorType.Int64 },
		    { typeof(ushort), NumericEditorType.UInt16 },
		    { typeof(uint), NumericEditorType.UInt32 },
		    { typeof(ulong), NumericEditorType.UInt64 },
		    { typeof(double), NumericEditorType.Double },
		    { typeof(float), NumericEditorType.Single },
		    { typeof(decimal), NumericEditorType.Decimal },
		};
		
		internal static NumericEditorType? GetNumericEditorType(Type numericType)
		{
			if (!typeToNumericTypeDict.ContainsKey(numericType))
				return null;

			return typeToNumericTypeDict[numericType];
		}

		internal static Type GetNumericType(NumericEditorType type)
		{
			// Builds the reverse map on each call. ToDictionary needs each NumericEditorType to
			// appear only once in the table, and a kind not in the table throws
			// KeyNotFoundException.
			return typeToNumericTypeDict.ToDictionary(i => i.Value, i => i.Key)[type];
		}
	}
}

namespace TorveNor.Design.Properties
{
    using System;
    using System.Collections.Generic;
    using TorveNor.Design.Properties.Attributes;

    /// <summary>
    /// This attribute will provide a way to modify the values of numeric editor types
    /// </summary>
    public class NumericEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// The auto submit value
        /// </summary>
        private bool? autoSubmitValue;

        /// <summary>
        /// The nullable setting
        /// </summary>
        private bool? isNullable;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericEditorAttribute"/> class.
        /// </summary>
        public NumericEditorAttribute()
            : base("default:digits")
        {
        }

        /// <summary>
        /// If true, the editor will submit changes immediately, which may have unintended results if the delayed validation bits are not used.  Only use this if necessary.
        /// </summary>
        public bool AutoSubmitValue
        {
            get
            {
                // An unset value reads as false. GetEditorData still sends "autoSubmit" only when
                // the value was set explicitly.
                return autoSubmitValue ?? false;
            }
            set
            {
                autoSubmitValue = value;
            }
        }

		/// <summary>
		/// Is the number nullable
		/// </summary>
		public bool IsNullable
		{
			get
			{
				// An unset value reads as false.
				return isNullable ?? false;
			}
			set
			{
				isNullable = value;
			}
		}

        /// <summary>
        /// Gets the editor data.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();

            // Nullable wrappers are removed, so int? maps to the same NumericType as int.
            var type = Nullable.GetUnderlyingType((Type)member.MemberType) ?? (Type)member.MemberType;

            // For a type not in this list, no "NumericType" key is written at all.
            if (type == typeof(byte))
                data["NumericType"] = NumericType.Byte;
            else if (type == typeof(short))
                data["NumericType"] = NumericType.Short;
            else if (type == typeof(int))
                data["NumericType"] = NumericType.Int;
            else if (type == typeof(long))
                data["NumericType"] = NumericType.Long;
            else if (type == typeof(ushort))
                data["NumericType"] = NumericType.UShort;
            else if (type == typeof(uint))
                data["NumericType"] = NumericType.UInt;
            else if (type == typeof(ulong))
                data["NumericType"] = NumericType.ULong;
            else if (type == typeof(double))
                data["NumericType"] = NumericType.Double;
            else if (type == typeof(float))
                data["NumericType"] = NumericType.Float;
            else if (type == typeof(decimal))
                data["NumericType"] = NumericType.Decimal;
            // "NullableType" comes from the attribute setting, not from whether the member type is
            // Nullable<T>.
            data["NullableType"] = IsNullable;
            // "autoSubmit" is written only when it was set, including when it was set to false.
            if (this.autoSubmitValue.HasValue)
                data["autoSubmit"] = this.autoSubmitValue.Value;
            return data;
        }
    }
}

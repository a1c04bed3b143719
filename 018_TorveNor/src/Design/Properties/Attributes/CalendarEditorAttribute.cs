/*
 * Maps date-only properties to a calendar editor. It declares Date as the value type the editor
 * works with and converts between DateTime, DateTime? and Date in both directions. It also tells
 * the editor whether an empty value is allowed, and GetForTypes offers this editor for DateTime
 * members when editors are chosen at runtime.
 */
using System;
using System.Collections.Generic;

using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
  /// <summary>
  /// An editor for date values
  /// </summary>
  [RuntimeSelectablePropertyEditor]
  public class CalendarEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public CalendarEditorAttribute() : base(
            "Silverdark.Editors.CalendarEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
            "CalendarEditor")
        { }

        /// <summary>
        /// The editor works on Date values, so property values pass through Convert on the way in
        /// and on the way out.
        /// </summary>
        public override Type TypeOverride
        {
            get
            {
                return typeof (Date);
            }
        }

        public override object Convert(Type targetType, object value)
        {
            // A null value is not inspected here and goes straight to the base conversion.
            if (value == null)
                return base.Convert(targetType, value);

            // Inbound: a DateTime is cut to its Date part before wrapping, so a value at 14:30
            // becomes the same day at 00:00.
            if (targetType.Equals(typeof(Date))) // going from custom type to the property
            {
                if (value is DateTime) return new Date(((DateTime)value).Date);
                else if (value is DateTime? && ((DateTime?)value).HasValue)
                {
                    return new Date((DateTime?)value);
                }
            }
            else // going from the property to the custom type
            {
                // Outbound: the Date is unwrapped back to DateTime or DateTime?. Any other pair of
                // types falls through to the base conversion.
                if (targetType.Equals(typeof(DateTime)) && value is Date)
                {
                    return ((Date)value).Value.Value;
                }
                if (targetType.Equals(typeof(DateTime?)) && value is Date)
                {
                    return ((Date)value).Value;
                }
            }
            return base.Convert(targetType, value);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var ret = new Dictionary<string, object>();
            ret["IsDate"] = true;

            // The member's declared type is resolved by full name so it can be compared with real
            // Type objects. Date and DateTime? members are marked nullable, and any other type is
            // not.
            Type type = TypeUtilities.FindTypeByFullName(member.MemberType.FullName);

            if(type.Equals(typeof(Date)) || type.Equals(typeof(DateTime?)))
                ret["IsNullable"] = true;
            else
                ret["IsNullable"] = false;
            
            return ret;
        }

        /// <summary>
        /// Lists the property types this editor can be selected for at runtime.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DateTime) };
        }
    }
}

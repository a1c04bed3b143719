/*
 * Edits DateTime properties with a date picker by presenting them as TorveNor Date values.
 * TypeOverride names Date as the edited type, and Convert moves values between DateTime, DateTime?
 * and Date. GetEditorData tells the editor that the value is a date and whether it may be empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Date-only editor for DateTime properties; values are edited as TorveNor Date.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class DateEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Name of the portal (MVC) editor view.
        /// </summary>
        public const string EDITOR_NAME = "DateEditor";

        public DateEditorAttribute() : base("Silverdark.Editors.DatePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DateEditor"){ }

        public override Type TypeOverride
        {
            get
            {
                return typeof(TorveNor.Data.DataTypes.Date);
            }
        }

        /// <summary>
        /// Null goes straight to the base conversion. Converting to Date keeps only the date part,
        /// so any time of day is cleared. Converting back unwraps the Date's nullable Value, and
        /// every other combination falls through to the base conversion.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value == null)
                return base.Convert(targetType, value);
            else
            {
                if (targetType.Equals(typeof(TorveNor.Data.DataTypes.Date)))
                {
                    if (value is DateTime)
                        return new TorveNor.Data.DataTypes.Date(System.Convert.ToDateTime(value).Date);
                    else if (value is Nullable<DateTime>)
                    {
                        return new TorveNor.Data.DataTypes.Date(value as Nullable<DateTime>);
                    }
                }
                else if (targetType.Equals(typeof(DateTime)) && value is TorveNor.Data.DataTypes.Date)
                {
                    return (value as TorveNor.Data.DataTypes.Date).Value.Value;
                }
                else if (targetType.Equals(typeof(Nullable<DateTime>)) && value is TorveNor.Data.DataTypes.Date)
                {
                    return (value as TorveNor.Data.DataTypes.Date).Value;
                }
                return base.Convert(targetType, value);
            }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["IsDate"] = true;
            // The member's type is looked up again by its full name. A Date or DateTime? member is
            // reported as nullable, and a plain DateTime as not nullable.
            Type t = TypeUtilities.FindTypeByFullName(member.MemberType.FullName);
            if (t.Equals(typeof(TorveNor.Data.DataTypes.Date)) || t.Equals(typeof(Nullable<DateTime>)))
                result["IsNullable"] = true;
            else                
                result["IsNullable"] = false;
            return result;
        }

        /// <summary>
        /// Runtime selection offers this editor for DateTime properties.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DateTime)};
        }
    }
}

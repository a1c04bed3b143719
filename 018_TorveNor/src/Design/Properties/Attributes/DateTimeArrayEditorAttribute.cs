/*
 * Edits a DateTime[] property as an array of DateTimeFacadeForDateTimeArray objects, each wrapping
 * one DateTime. The attribute registers for DateTime[] and reports the wrapper as the edited type.
 * Convert maps whole arrays element by element in both directions, keeping their order and length,
 * and GetEditorData extends the link-array editor data with the wrapper's type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class DateTimeArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(DateTimeArrayEditorAttribute));

        public override Type TypeOverride
        {
            get
            {
                return typeof(DateTimeFacadeForDateTimeArray);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Picks the direction from the runtime array type: a DateTime[] becomes a wrapper array,
        /// and a wrapper array becomes a DateTime[]. Null and other types are returned unchanged,
        /// and an empty array maps to an empty array.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(DateTime[])))
                {
                    IEnumerable<DateTimeFacadeForDateTimeArray> temp = (from s in (value as DateTime[]) select new DateTimeFacadeForDateTimeArray() { DateTime = s });
                    return temp.ToArray();
                }
                else if (value.GetType().Equals(typeof(DateTimeFacadeForDateTimeArray[])))
                {
                    IEnumerable<DateTime> temp = from s in (value as DateTimeFacadeForDateTimeArray[]) select s.DateTime;
                    return temp.ToArray();
                }
            }
            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Starts from the base editor data and adds TypeName only when the member's type is
            // known. Exceptions are logged, and the result built so far is returned.
            Dictionary<string, object> result = base.GetEditorData(target, member);
            try
            {
                if (member != null && member.MemberType != null)
                {
                    result["TypeName"] = typeof(DateTimeFacadeForDateTimeArray).FullName;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return result;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DateTime[]) };
        }
    }
    [System.Runtime.Serialization.DataContract]
    public class DateTimeFacadeForDateTimeArray
    {
        [System.Runtime.Serialization.DataMember]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Shows the wrapped value as a short date and a short time in the current culture.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1}", this.DateTime.ToShortDateString(), this.DateTime.ToShortTimeString());
        }
    }

}

/*
 * Marks a member as a calendar item source; GetMemberAttribute reads the attribute from a member,
 * inherited ones included, and CreateProvider returns a new CalendarProvider on every call.
 */
using TorveNor.Utilities;
using System;
using System.Reflection;

namespace TorveNor.Design.Report.Calendar
{
    public class CalendarItemAttribute : Attribute
    {
        #region static methods

        public static CalendarItemAttribute GetMemberAttribute(MemberInfo memberInfo)
        {
            if (memberInfo == null)
            {
                throw new ArgumentNullException("memberInfo");
            }

            // A null member throws ArgumentNullException above; a member without the attribute
            // yields null here.
            var customAttributes = memberInfo.GetCustomAttributes(typeof(CalendarItemAttribute), true);
            return (CalendarItemAttribute)((customAttributes.IsEmpty()) ? null : customAttributes[0]);
        }

        #endregion

        public ICalendarProvider CreateProvider()
        {
            return new CalendarProvider();
        }
    }
}

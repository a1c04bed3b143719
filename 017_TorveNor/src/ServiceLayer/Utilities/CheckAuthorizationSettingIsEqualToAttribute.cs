/*
 * Authorization attributes that compare one public property of the module-rights object with a
 * fixed value. The property is found by name on the runtime type of the rights object. If no such
 * property exists, a LoggedException is thrown, which is separate from a denial. The equal-to form
 * denies on any difference; the not-equal-to form denies on a match. Both compare with
 * Object.Equals and report the setting and value in the denial message.
 */
#region using

using System;
using System.Reflection;


#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    public class CheckAuthorizationSettingIsEqualToAttribute : AbstractCheckAuthorizationAttribute
    {
        private String settingName;
        private Object value;

        public Object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public String SettingName
        {
            get { return this.settingName; }
            set { this.settingName = value; }
        }

        /// <summary>
        /// A null setting name is refused at once; the value may be null, in which case access
        /// requires the property to be null too.
        /// </summary>
        public CheckAuthorizationSettingIsEqualToAttribute(String settingName, Object value)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException("settingName");
            }
            this.settingName = settingName;
            this.value = value;
        }

        public CheckAuthorizationSettingIsEqualToAttribute()
        {
        }

        public override void CheckAuthorization(AbstractUserContext context, AbstractModuleRights right)
        {
            var rightType = right.GetType();
            PropertyInfo settingProperty = rightType.GetProperty(settingName,
                                  BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            if (settingProperty == null)
            {
                throw new LoggedException("property " + settingName + " was not found in type " + rightType.FullName);
            }
            // Object.Equals compares boxed values by type and value. A property of 1 (Int32)
            // against a configured 1L (Int64) is unequal and is denied, and two nulls count as
            // equal.
            if (!Object.Equals(settingProperty.GetValue(right, null), value))
            {
                throw new UserNotAuthorizedException(String.Format("setting {0} is not equal to {1}", settingName, value == null ? "<null>" : value.ToString()));
            }
        }

        /// <summary>
        /// Describes the rule, printing "&lt;null&gt;" for a null value.
        /// </summary>
        public override String ToString()
        {
            return "(Property " + SettingName + " must be equal to " + (value == null ? "<null>" : value.ToString()) + ")";
        }
    }

    /// <summary>
    /// Mirror of the equal-to check: the same property lookup, but access is denied when the values
    /// match.
    /// </summary>
    public class CheckAuthorizationSettingIsNotEqualToAttribute : AbstractCheckAuthorizationAttribute
    {
        private String settingName;
        private Object value;

        public Object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public String SettingName
        {
            get { return this.settingName; }
            set { this.settingName = value; }
        }

        public CheckAuthorizationSettingIsNotEqualToAttribute(String settingName, Object value)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException("settingName");
            }
            this.settingName = settingName;
            this.value = value;
        }

        public CheckAuthorizationSettingIsNotEqualToAttribute()
        {
        }

        public override void CheckAuthorization(AbstractUserContext context, AbstractModuleRights right)
        {
            var rightType = right.GetType();
            PropertyInfo settingProperty = rightType.GetProperty(settingName,
                                  BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            if (settingProperty == null)
            {
                throw new LoggedException("property " + settingName + " was not found in type " + rightType.FullName);
            }
            // Same comparison as the equal-to attribute with the result inverted, so a null
            // configured value means "must not be null".
            if (Object.Equals(settingProperty.GetValue(right, null), value))
            {
                throw new UserNotAuthorizedException(String.Format("setting {0} is equal to {1}", settingName, value == null ? "<null>" : value.ToString()));
            }
        }

        public override String ToString()
        {
            return "(Property " + SettingName + " cannot be equal to " + (value == null ? "<null>" : value.ToString()) + ")";
        }
    }
}

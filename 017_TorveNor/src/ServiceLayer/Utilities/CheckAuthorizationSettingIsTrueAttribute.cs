/*
 * Fixed-value shortcuts over the two comparison attributes: must be true, must be false and must
 * be null build on the equal-to check, and cannot be null builds on the not-equal-to check. Each
 * passes its constant to the base constructor and overrides ToString with a shorter description of
 * the rule.
 */
#region using

using System;


#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    public class CheckAuthorizationSettingIsTrueAttribute : CheckAuthorizationSettingIsEqualToAttribute
    {
        /// <summary>
        /// Boxes true as the expected value, so a bool property passes only when it is true; a
        /// non-bool property never equals it.
        /// </summary>
        public CheckAuthorizationSettingIsTrueAttribute(String settingName)
            : base(settingName, true)
        {
        }

        public CheckAuthorizationSettingIsTrueAttribute()
        {
        }

        public override String ToString()
        {
			return "(Property " + this.SettingName + " must be true)";
        }
    }


    public class CheckAuthorizationSettingIsFalseAttribute : CheckAuthorizationSettingIsEqualToAttribute
    {
        public CheckAuthorizationSettingIsFalseAttribute(String settingName)
            : base(settingName, false)
        {
        }

        public CheckAuthorizationSettingIsFalseAttribute()
        {
        }

        public override String ToString()
        {
            return "(Property " + SettingName + " must be false)";
        }
    }

    public class CheckAuthorizationSettingIsNullAttribute : CheckAuthorizationSettingIsEqualToAttribute
    {
        /// <summary>
        /// The base constructor runs first and already throws ArgumentNullException for a null
        /// name.
        /// </summary>
        public CheckAuthorizationSettingIsNullAttribute(String settingName)
            : base(settingName, null)
        {
            if (settingName == null)
            {
                throw new ArgumentException("settingName");
            }
        }

        public CheckAuthorizationSettingIsNullAttribute()
        {
        }

        public override String ToString()
        {
            return "(Property " + SettingName + " must be null)";
        }
    }

    /// <summary>
    /// Uses the not-equal-to base with null, so any non-null property value passes.
    /// </summary>
    public class CheckAuthorizationSettingIsNotNullAttribute : CheckAuthorizationSettingIsNotEqualToAttribute
    {
        public CheckAuthorizationSettingIsNotNullAttribute(String settingName)
            : base(settingName, null)
        {
            if (settingName == null)
            {
                throw new ArgumentException("settingName");
            }
        }

        public CheckAuthorizationSettingIsNotNullAttribute()
        {
        }

        public override String ToString()
        {
            return "(Property " + SettingName + " cannot be null)";
        }
    }
}

/*
 * Supplies the approval-levels array editor by adding up to four values, read by reflection from
 * the edited object, to the data of the "default:approvalLevels" editor. Each value is copied only
 * when the target's runtime type has a public property with exactly that name, so targets that
 * lack some of these properties still work.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties
{
    public class ApprovalLevelsEditorAttribute : ArrayTypeEditorAttribute
    {
        private const string MVC_EDITOR_TYPE_NAME = "ApprovalLevelsEditor";
        private const string ALLOW_EXPIRATION = "AllowExpiration";
        private const string ALLOW_RULES = "AllowRules";
        private const string LEVELS = "Levels";
        private const string IS_EXISTS_IN_DB = "IsExistsInDb";

        public ApprovalLevelsEditorAttribute()
            : base("default:approvalLevels", MVC_EDITOR_TYPE_NAME, ArraySortOrder.Ascending)
        {
        }

        /// <summary>
        /// Example: for a target with AllowRules and Levels but no AllowExpiration, the result is
        /// the base data plus those two keys, and the indexer overwrites any base entry of the same
        /// name. target must be non-null, because its runtime type is read.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = base.GetEditorData(target, member);
            if (HasProperty(target, ALLOW_EXPIRATION)) data[ALLOW_EXPIRATION] = GetPropertyValue(target, ALLOW_EXPIRATION);
            if (HasProperty(target, ALLOW_RULES)) data[ALLOW_RULES] = GetPropertyValue(target, ALLOW_RULES);
            if (HasProperty(target, LEVELS)) data[LEVELS] = GetPropertyValue(target, LEVELS);
            if (HasProperty(target, IS_EXISTS_IN_DB)) data[IS_EXISTS_IN_DB] = GetPropertyValue(target, IS_EXISTS_IN_DB);
            return data;
        }

        private bool HasProperty(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName) != null; 
        }

        private object GetPropertyValue(object obj, string propertyName)
        {
            var val = obj.GetType().GetProperty(propertyName).GetValue(obj, null);
            return val;
        }
    }
}

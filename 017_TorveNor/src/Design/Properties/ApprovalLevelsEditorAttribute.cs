/*
 * Array editor attribute for approval levels. It sends the editor the levels as ApprovalLevelDto
 * objects, plus optional flags read from the target by reflection. Convert maps between
 * ApprovalData entity arrays and DTO arrays in either direction, choosing the direction from the
 * requested type and the first element's type. Any other case goes to the base conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.ServiceLayer.Services.Approvals;

namespace TorveNor.Design.Properties
{
    public class ApprovalLevelsEditorAttribute : ArrayTypeEditorAttribute
    {
        private const string MVC_EDITOR_TYPE_NAME = "ApprovalLevelsEditor";
        private const string ALLOW_EXPIRATION = "AllowExpiration";
        private const string ALLOW_RULES = "AllowRules";
        private const string LEVELS = "Levels";
        private const string IS_EXISTS_IN_DB = "IsExistsInDb";

        public ApprovalLevelsEditorAttribute() : base("default:approvalLevels", MVC_EDITOR_TYPE_NAME, ArraySortOrder.Ascending)
        {
        }

        /// <summary>
        /// Starts from the base editor data. Each optional flag is added only when the target's
        /// type has a public property of that name, so targets without one just omit the key.
        /// Levels is filled only when the member is a property, and is converted to TypeOverride.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> customEditorInfo = base.GetEditorData(target, member);

            if (HasProperty(target, ALLOW_EXPIRATION))
            {
                customEditorInfo[ALLOW_EXPIRATION] = GetPropertyValue(target, ALLOW_EXPIRATION);
            }

            if (HasProperty(target, ALLOW_RULES))
            {
                customEditorInfo[ALLOW_RULES] = GetPropertyValue(target, ALLOW_RULES);
            }

            if (member.RawMember is PropertyInfo propertyInfo)
            {
                var value = propertyInfo.GetValue(target);

                customEditorInfo[LEVELS] = Convert(this.TypeOverride, value);
            }

            if (HasProperty(target, IS_EXISTS_IN_DB))
            {
                customEditorInfo[IS_EXISTS_IN_DB] = GetPropertyValue(target, IS_EXISTS_IN_DB);
            }

            return customEditorInfo;
        }

        public override Type TypeOverride => typeof(ApprovalLevelDto[]);

        /// <summary>
        /// Only the first element's type is inspected. For example, targetType ApprovalLevelDto[]
        /// with three ApprovalData elements returns three DTOs from ToDto, while elements already
        /// of the target type are just recast. Null, non-array or empty values, other target types,
        /// and arrays whose first element is neither type go to base.Convert.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            // Convert Dto to entity
            if (ShouldConvertToEntity(targetType, value))
            {
                if (((object[]) value)[0] is ApprovalLevelDto)
                {
                    var dtos = (value as object[])?.Cast<ApprovalLevelDto>();

                    if (dtos == null) return null;

                    return dtos.Select(dto => dto.ToEntity()).ToArray();
                }
                else if (((object[]) value)[0] is ApprovalData)
                {
                    return (value as object[])?.Cast<ApprovalData>().ToArray();
                }
            }
            // Convert entity to Dto
            else if (ShouldConvertToDto(targetType, value))
            {
                if (((object[]) value)[0] is ApprovalData)
                {
                    var entities = (value as object[])?.Cast<ApprovalData>();

                    if (entities == null) return null;

                    return entities.Select(entity => entity.ToDto()).ToArray();
                }
                else if (((object[]) value)[0] is ApprovalLevelDto)
                {
                    return (value as object[])?.Cast<ApprovalLevelDto>().ToArray();
                }
            }

            return base.Convert(targetType, value);
        }


        private bool ShouldConvertToEntity(Type targetType, object value)
        {
            // Requires a non-empty array so that Convert can read element zero.
            return targetType == typeof(ApprovalData[]) && value?.GetType().IsArray == true && (value as object[]).Length > 0;
        }

        private bool ShouldConvertToDto(Type targetType, object value)
        {
            return targetType == typeof(ApprovalLevelDto[]) && value?.GetType().IsArray == true && (value as object[]).Length > 0;
        }

        /// <summary>
        /// Looks up a public property by name on the target's runtime type.
        /// </summary>
        private bool HasProperty(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName) != null;
        }

        private object GetPropertyValue(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName)?.GetValue(obj);
        }
    }
}

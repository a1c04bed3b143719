/*
 * Builds the data for the assignees property editor. When the edited property is an
 * AssigneesHolder, the holder's account emails, role IDs and group names are each looked up
 * through their service, and null results are dropped. Every match becomes an AssigneeDto, and the
 * folder rights are converted and added after them. The combined array is stored under the
 * "EditorListData" key. For any other property type the returned dictionary is empty.
 */
namespace TorveNor.Design.Properties.Attributes.CoreImpl
{
	using System.Collections.Generic;
	using ServiceLayer.Services.Assignments;
	using System.Reflection;
	using System.Linq;
	using ServiceLayer.Utilities;
	using ServiceLayer.Services.Accounts;
	using ServiceLayer.Services.Groups;
	using Utilities;

	public class AssigneesEditorAttribute : PropertyEditorDataProviderAttribute
	{
		private const string MVC_VIEW_NAME = "AssigneesEditor";
		private const string EDITOR_CLASS_NAME =
			"Silverdark.Designers.Forms.Editors.AssigneesHolder, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

		public AssigneesEditorAttribute()
			: base(EDITOR_CLASS_NAME, MVC_VIEW_NAME)
		{
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			var editorData = new Dictionary<string, object>();
			// The current user context is used only for the role lookup below.
			AbstractUserContext userContext = UserContextHolder.GetCurrent();

			var objValue = (member.RawMember as PropertyInfo).GetValue(target);

			if (member.MemberType.ToNativeType() == typeof(AssigneesHolder))
			{
				// A null property value is treated as an empty holder, and each null ID list
				// becomes an empty array before its lookup.
				var holder = (objValue as AssigneesHolder) ?? new AssigneesHolder();

				AssigneeDto[] accounts =
					AccountService.GetByEmails(holder.EmailsAccounts ?? new string[0])?
						.Where(account => account != null)
						.ToAssigneeDtos();
				AssigneeDto[] roles =
					AssignmentService.Instance.GetAllRolesByIDs(userContext, holder.IdsRoles ?? new string[0])?
						.Where(role => role != null)
						.ToAssigneeDtos();
				AssigneeDto[] groups =
					GroupService.GetByGroupNames(holder.NamesGroups ?? new string[0])?
						.Where(group => group != null)
						.ToAssigneeDtos();

				AssigneeDto[] assignmentFolderRights = holder.FolderRights.ToAssigneeDtos();

				AssigneeDto[] dtos = new List<AssigneeDto>()
					.Also(list => list.AddRange(accounts))
					.Also(list => list.AddRange(roles))
					.Also(list => list.AddRange(groups))
					.Also(list => list.AddRange(assignmentFolderRights))
					.ToArray();

				editorData["EditorListData"] = dtos;
			}

			return editorData;
		}
	}
}

/*
 * Builds an edit action that grants a chosen group a set of permissions on one fixed folder. The
 * constructor wires getValue to hand out a GroupPermissionInfo seeded with the folder id, and
 * wires setValue to the callback. The callback resolves the picked group id through GroupService,
 * then passes the group's id and the combined flags to FolderService. GroupPermissionInfo extends
 * the shared flag form with a required group picker, and its ToString looks the group up to show
 * its name.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class AddNewFolderGroupPermission : Actions.Common.EditObjectAction
	{
		/// <summary>
		/// Fixed at construction. The callback writes to this folder and ignores whatever FolderId
		/// the form carries.
		/// </summary>
		private String folderId;

		public AddNewFolderGroupPermission(String folderId, String name, String description, String category, String title)
			: base(name, description, category, title)
		{
			this.folderId = folderId;
			SetHandlers();
			// Each read builds a new form with only FolderId preset. Every flag therefore starts
			// false, and IsDirty stays false because FolderId has no dirty-marking setter.
			getValue = delegate()
			{
				return new GroupPermissionInfo()
				{
					FolderId = this.folderId
				};
			};

			setValue = AddNewFolderGroupPermissionCallBack;

			OkActionName = "SAVE PERMISSION";
			CancelActionName = null;
		}

		private void AddNewFolderGroupPermissionCallBack(AbstractUserContext userContext, object info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// A form of any other type fails here with InvalidCastException.
			GroupPermissionInfo permissionInfo = (GroupPermissionInfo)info;

			// The group lookup runs under a new SystemUserContext, while the permission write
			// below uses the caller's userContext.
			var group = GroupService.Instance.GetByID(new SystemUserContext(), permissionInfo.Group);

			// An unknown group id stops here with a LoggedException, before any permission is
			// written.
			if(group == null)
				throw new LoggedException(String.Format("group with id '{0}' was not found", permissionInfo.Group));

			FolderService.Instance.AddGroupPermission(userContext, folderId, group.GroupId, permissionInfo.GetPermission());
		}

		private void SetHandlers()
		{
		}
	}

	[ValidationRules]
	public class GroupPermissionInfo : PermissionInfo
	{
		private string group;

		[SelectGroupEditor]
		[RequiredProperty("Group is Required Field")]
		[PropertyClassification(new[] { "New Group Permission" }, 0)]
		public string Group { get { return group; }
			set {
				group = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public string FolderId { get; set; }

		public override string ToString()
		{
			// A null or empty group returns an empty string without a lookup.
			if(!string.IsNullOrEmpty(group))
			{
				return Groups.GroupService.Instance.GetByID(new SystemUserContext(), Group).EntityName;
			}
			return string.Empty;
		}
	}

}

/*
 * Fills an assignment-role edit form for one folder. It loads the role by id through the ORM to
 * get its role type id, then lists the email addresses of the accounts assigned to Role and the
 * names of its groups. The parameterless constructor leaves all of this unset.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[ValidationRules()]
	public class FolderAssignmentRoleInfo : EditAssignmentRole
	{
		public FolderAssignmentRoleInfo(){ }

		public FolderAssignmentRoleInfo(string roleId, string folderId)
		{
			this.EntityFolderId = folderId;
			// EntityFolderId and RoleTypeId are set before GetAccounts and GetGroups run, because
			// both of those read Role.
			this.RoleTypeId = new ORM<AssignmentRole>().Fetch(roleId).RoleType.AssignmentRoleTypeId;
			this.Accounts = GetAccounts();
			this.Groups = GetGroups();
		}

		private string[] GetAccounts()
		{
			// A null list yields an empty array instead of null.
			if (this.Role.AssignedAccounts != null)
				return Role.AssignedAccounts.Select(a => a.EmailAddress).ToArray();
			return new string[0];
		}

		private string[] GetGroups()
		{
			if (this.Role.AssignedGroups != null)
				return Role.AssignedGroups.Select(g => g.EntityName).ToArray();
			return new string[0];
		}

		public override String ToString()
		{
			// A missing Role shows as an empty string.
			return Role != null ? Role.EntityName : String.Empty;
		}
	}
}

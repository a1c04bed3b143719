/*
 * Defines data contract DTOs that carry the accounts, groups, roles and folder rights of an
 * assignment. Each DTO copies a few fields from its domain object in its constructor and starts in
 * State.Initial. The extension methods map whole collections of domain objects to DTO arrays,
 * which fill an Assignees object.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Any of these arrays can be null, because the account, group and role converters return null
    /// for null input.
    /// </summary>
    [DataContract]
    public class Assignees
    {
        [DataMember]
        public AccountListDto[] Accounts { get; set; }
        [DataMember]
        public GroupListDto[] Groups { get; set; }
        [DataMember]
        public RoleListDto[] Roles { get; set; }
        [DataMember]
        public AssignmentFolderRightsListDto[] AssignmentFolderRights { get; set; }
    }
    [DataContract]
    public class AssignmentFolderRightsListDto
    {
        /// <summary>
        /// Every DTO here starts in State.Initial; later changes to State are left to callers.
        /// </summary>
        public AssignmentFolderRightsListDto(AssignmentFolderRights right)
        {
            this.Right = right;
            this.State = State.Initial;
        }

        [DataMember]
        public AssignmentFolderRights Right { get; set; }
        [DataMember]
        public State State { get; set; }
    }
    [DataContract]
    public class AccountListDto
    {
        /// <summary>
        /// Copies the values at construction, so later edits to the account are not reflected. A
        /// null account throws NullReferenceException.
        /// </summary>
        public AccountListDto(Account account)
        {
            this.AccountID = account.AccountID;
            this.FirstName = account.FirstName;
            this.LastName = account.LastName;
            this.MiddleInitial = account.MiddleInitial;
            this.Initials = account.Initials;
            this.EmailAddress = account.EmailAddress;
            this.State = State.Initial;
        }

        [DataMember]
        public State State { get; set; }
        [DataMember]
        public string AccountID { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string MiddleInitial { get; set; }
        [DataMember]
        public string Initials { get; set; }
        [DataMember]
        public string EmailAddress { get; set; }
    }
    [DataContract]
    public class GroupListDto
    {
        /// <summary>
        /// Keeps only the id, name and description, not the group's members.
        /// </summary>
        public GroupListDto(Group group)
        {
            this.GroupId = group.GroupId;
            this.EntityName = group.EntityName;
            this.EntityDescription = group.EntityDescription;
            this.State = State.Initial;
        }

        [DataMember]
        public State State { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string EntityName { get; set; }
        [DataMember]
        public string EntityDescription { get; set; }
    }
    [DataContract]
    public class RoleListDto
    {
        /// <summary>
        /// Copies only the role type's id and name.
        /// </summary>
        public RoleListDto(AssignmentRoleType rule)
        {
            this.AssignmentRoleTypeId = rule.AssignmentRoleTypeId;
            this.EntityName = rule.EntityName;
            this.State = State.Initial;
        }

        [DataMember]
        public State State { get; set; }
        [DataMember]
        public string AssignmentRoleTypeId { get; set; }
        [DataMember]
        public string EntityName { get; set; }
    }

    public static class AssigneesExtentions
    {
        /// <summary>
        /// Null input gives null, and an empty sequence gives an empty array.
        /// </summary>
        public static AccountListDto[] ToAccountListDtos(this IEnumerable<Account> accounts)
        {
            if (accounts == null)
                return null;
            return accounts.Select(account => new AccountListDto(account)).ToArray();
        }

        public static GroupListDto[] ToGroupListDtos(this IEnumerable<Group> groups)
        {
            if (groups == null)
                return null;
            return groups.Select(group => new GroupListDto(group)).ToArray();
        }

        public static RoleListDto[] ToRoleListDtos(this IEnumerable<AssignmentRoleType> roles)
        {
            if (roles == null)
                return null;
            return roles.Select(role => new RoleListDto(role)).ToArray();
        }
        /// <summary>
        /// Unlike the other converters, a null argument here makes Select throw
        /// ArgumentNullException instead of returning null.
        /// </summary>
        public static AssignmentFolderRightsListDto[] ToAssignmentFolderRightsListDtos(this IEnumerable<AssignmentFolderRights> rights)
        {

            return rights.Select(right => new AssignmentFolderRightsListDto(right)).ToArray();
        }
    }
}

/*
 * Defines the data contract types that describe an approver as either an account or a group.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using System.Transactions;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// Has no members of its own; its KnownType attributes let the data contract serializer send
    /// either subclass where this base type is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AccountInfoDetail))]
    [KnownType(typeof(GroupInfoDetail))]
    public class ApproverInfoDetails
    {
    }

    /// <summary>
    /// Carries an account approver's identity, names and email address.
    /// </summary>
    [DataContract]
    public class AccountInfoDetail : ApproverInfoDetails
    {
        public AccountInfoDetail()
        {
        }

        [DataMember]
        public string AccountID { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string MiddleName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string Initials { get; set; }
        [DataMember]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Carries a group approver's id, name and description.
    /// </summary>
    [DataContract]
    public class GroupInfoDetail : ApproverInfoDetails
    {
        public GroupInfoDetail()
        {
        }

        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public string EntityName { get; set; }
        [DataMember]
        public string EntityDescription { get; set; }
    }
}

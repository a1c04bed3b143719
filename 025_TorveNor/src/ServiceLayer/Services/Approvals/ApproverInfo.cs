/*
 * Data contracts describing one approver: a type, a name and optional details, where the details
 * are either account fields or group fields. ApproverInfo raises PropertyChanged from its setters,
 * while the detail classes are plain auto-properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [DataContract]
    [Writable]
    public sealed class ApproverInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// A new approver defaults to a user with an empty, not null, name.
        /// </summary>
        private ApproverType type = ApproverType.User;
        private string name = string.Empty;
        private ApproverInfoDetails details;

        [DataMember]
        [WritableValue]
        public ApproverType Type
        {
            get
            {
                return type;
            }
            set
            {
                // Same-value assignments return early, so listeners only hear real changes; Name
                // does the same, while Details raises on every assignment.
                if (type == value)
                    return;
                type = value;
                this.OnPropertyChanged(nameof(Type));
            }
        }

        [DataMember]
        [WritableValue]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                    return;
                name = value;
                this.OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Unlike Type and Name it has no WritableValue attribute, only DataMember, and it starts
        /// null.
        /// </summary>
        [DataMember]
        public ApproverInfoDetails Details
        {
            get
            {
                return details;
            }
            set
            {
                details = value;
                OnPropertyChanged(nameof(Details));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }


    /// <summary>
    /// The KnownType attributes let DataContractSerializer accept an AccountInfoDetail or
    /// GroupInfoDetail where this base type is declared, as in ApproverInfo.Details.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AccountInfoDetail))]
    [KnownType(typeof(GroupInfoDetail))]
    public class ApproverInfoDetails
    {
    }

    [DataContract]
    public class AccountInfoDetail : ApproverInfoDetails
    {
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
    /// Holds a group approver's id, name and description.
    /// </summary>
    [DataContract]
    public class GroupInfoDetail : ApproverInfoDetails
    {
        [DataMember]
        public string GroupId { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public string EntityDescription { get; set; }

    }
}

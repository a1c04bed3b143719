/*
 * Data contract for one approval level: its approvers, an optional time to approve, a rule id, its
 * own id and a creation time, with each setter raising PropertyChanged so listeners can follow
 * edits.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using System.Security.AccessControl;
using TorveNor.Data.Groups;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [DataContract]
    [Writable]
    public sealed class ApprovalData : INotifyPropertyChanged
    {
        private int level;
        private ApproverInfo[] approvers;
        /// <summary>
        /// Starts null, so a level has no time to approve until one is assigned.
        /// </summary>
        private TimeSpan? timeToApprove = null;
        private string ruleId;
        /// <summary>
        /// Each constructed instance gets its own GUID string; a deserialized one receives the
        /// stored id through the setter.
        /// </summary>
        private string approvalDataId = Guid.NewGuid().ToString();
        /// <summary>
        /// Zero ticks in UTC until a creation time is assigned.
        /// </summary>
        private DateTime createdOnDate = new DateTime(0, DateTimeKind.Utc);

        [DataMember]
        [WritableValue]
        public string RuleId
        {
            get
            {
                return ruleId;
            }
            set
            {
                ruleId = value;
                OnPropertyChanged(nameof(RuleId));
            }
        }

        [DataMember]
        [WritableValue]
        public string ApprovalDataId
        {
            get
            {
                return approvalDataId;
            }
            set
            {
                approvalDataId = value;
                OnPropertyChanged(nameof(ApprovalDataId));
            }
        }

        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public ApproverInfo [] Approvers
        {
            get
            {
                return approvers;
            }
            set
            {
                approvers = value;
                // Only replacing the array reference raises this event; changing items inside the
                // array raises nothing here.
                OnPropertyChanged(nameof(Approvers));
            }
        }

        [PropertyClassification(30, "Time to Approve", new[] { nameof(Approvers) })]
        [PropertyHiddenByValue("SpecifyTimeToApprove", false, true)]
        [DataMember]
        [WritableValue]
        public TimeSpan? TimeToApprove
        {
            get
            {
                return timeToApprove;
            }
            set
            {
                // Equal values, including null to null, return early, so no PropertyChanged is
                // raised for an unchanged time.
                if (timeToApprove == value)
                    return;

                timeToApprove = value;
                OnPropertyChanged(nameof(TimeToApprove));
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public DateTime CreatedOnDate
        {
            get
            {
                return createdOnDate;
            }
            set
            {
                createdOnDate = value;
                OnPropertyChanged(nameof(CreatedOnDate));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers before raising; with no listener, setters only store the
            // value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;




    }
}

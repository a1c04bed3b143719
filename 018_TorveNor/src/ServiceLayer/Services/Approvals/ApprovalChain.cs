/*
 * Holds the setup of a multi-level approval chain: an ordered array of levels, each with its
 * approvers, how many of them must act, an optional deadline with a timeout action, comment
 * requirements and an escalation flag. The chain also carries flow input data descriptions that
 * are edited as a linked array. Every class raises PropertyChanged from its setters so a bound
 * editor can refresh. The chain persists itself through Read and Save on a key-value stream under
 * the keys ApprovalData, Levels and _isSimple, and both turn a missing or null array into an empty
 * one.
 */
using System;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// Adds no members and differs from ApprovalChain only by its type.
    /// </summary>
    [PropertyEditor("default:approvalChain")]
    [DataContract]
    [Writable]
    public class SimpleApprovalChain : ApprovalChain
    { }

    [PropertyEditor("default:approvalChain")]
    [DataContract]
    [Writable]
    public class ApprovalChain: INotifyPropertyChanged, IWritable
    {
        /// <summary>
        /// Only Read and Save touch this flag, under the key _isSimple, so it holds whatever the
        /// stream supplied, or false.
        /// </summary>
        bool _isSimple;

        /// <summary>
        /// Null until assigned or loaded; Read replaces an absent value with an empty array.
        /// </summary>
        ApprovalData[] levels = null;

        FlowInputDataDescription[] approvalData = null;

        [DataMember]
        [PropertyHidden]
        public virtual ApprovalData[] Levels
        {
            // Unlike ApprovalData, this getter passes a null field through, so callers can see
            // null before Read or an explicit assignment.
            get { return levels; }
            set
            {
                // No equality check is made, so assigning the same array again still raises
                // PropertyChanged.
                this.levels = value;
                OnPropertyChanged("Levels");
            }
        }

        [DataMember]
        [PropertyClassification(10, "Approval Data", "Setup")]
        [LinkArrayEditor(TorveNor.Design.Properties.ArraySortOrder.None)]
        public FlowInputDataDescription[] ApprovalData
        {
            // Returns a new empty array on each call while the field is null, so readers need no
            // null check.
            get { return approvalData ?? new FlowInputDataDescription[0]; }
            set
            {
                this.approvalData = value;
                OnPropertyChanged("ApprovalData");
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Overwrites all three fields, using empty arrays and false for absent keys, and raises no
        /// PropertyChanged, so bound editors are not told about a load.
        /// </summary>
        public void Read(ReadStream stream)
        {
            approvalData = stream.GetValue<FlowInputDataDescription[]>(
                "ApprovalData", new FlowInputDataDescription[0]);

            levels = stream.GetValue<ApprovalData[]>("Levels", new ApprovalData[0]);
            _isSimple = stream.GetValue<bool>("_isSimple", false);
        }

        /// <summary>
        /// Keys must match those in Read; because null arrays are written as empty ones, a save
        /// followed by a read yields empty arrays instead of null.
        /// </summary>
        public void Save(WriteStream stream)
        {
            stream.Add("ApprovalData", approvalData ?? new FlowInputDataDescription[0]);
            stream.Add("Levels", levels ?? new ApprovalData[0]);
            stream.Add("_isSimple", _isSimple);
        }

        public override string ToString()
        {
            // A null levels field counts as zero, so a new chain prints "Approval Chain - Levels :
            // 0".
            return "Approval Chain - Levels : " + (levels ?? new ApprovalData[0]).Length;
        }
    }

    /// <summary>
    /// One level of the chain. Defaults: all approvers required, no time limit, one day once a
    /// limit is switched on, timeout treated as rejection, no required comments, and not an
    /// escalation level.
    /// </summary>
    [DataContract]
    [Writable]
    public sealed class ApprovalData : INotifyPropertyChanged
    {
        ApproverInfo[] approvers;

        HowManyApprovers howMany = HowManyApprovers.All;

        bool specifyTimeToApprove = false;
        TimeSpan timeToApprove = TimeSpan.FromDays(1);

        bool requireCommentOnApprove = false;
        bool requireCommentOnReject = false;
        bool isEscalationLevel = false;
        TimeOutAction actionToTakeOnTimeout = TimeOutAction.Rejected;

        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public ApproverInfo[] Approvers
        {
            get { return approvers; }
            set
            {
                // Like Levels, this setter has no equality check and raises PropertyChanged on
                // every assignment.
                this.approvers = value;
                OnPropertyChanged("Approvers");
            }
        }

        [BooleanPropertyHidden("IsSimple", false)]
        [PropertyClassification(10, "How Many Approvers", "Approvers")]
        [DataMember]
        [WritableValue]
        public HowManyApprovers HowManyApprovers
        {
            get { return howMany; }
            set
            {
                // Returns early on an equal value so a no-op assignment fires no event; the other
                // scalar setters in this class follow the same rule.
                if (howMany == value) return;
                this.howMany = value;
                OnPropertyChanged("HowManyApprovers");
            }
        }

        [PropertyClassification(20, "Specify Time to Approve", "Approvers")]
        [DataMember]
        [WritableValue]
        public bool SpecifyTimeToApprove
        {
            get { return specifyTimeToApprove; }
            set
            {
                if (specifyTimeToApprove == value) return;
                this.specifyTimeToApprove = value;
                OnPropertyChanged("SpecifyTimeToApprove");
            }
        }

        [PropertyClassification(25, "Action To Take On Timeout", "Approvers")]
        [PropertyHiddenByValue("SpecifyTimeToApprove", false, true)]
        [DataMember]
        [WritableValue]
        public TimeOutAction ActionToTakeOnTimeout
        {
            get { return actionToTakeOnTimeout; }
            set
            {
                if (actionToTakeOnTimeout == value)
                    return;
                this.actionToTakeOnTimeout = value;
                OnPropertyChanged("ActionToTakeOnTimeout");
            }
        }

        [PropertyClassification(30, "Time to Approve", "Approvers")]
        [PropertyHiddenByValue("SpecifyTimeToApprove", false, true)]
        [DataMember]
        [WritableValue]
        public TimeSpan TimeToApprove
        {
            get { return timeToApprove; }
            set
            {
                if (timeToApprove == value) return;
                this.timeToApprove = value;
                OnPropertyChanged("TimeToApprove");
            }
        }

        [BooleanPropertyHidden("IsSimple", false)]
        [PropertyClassification(10, "Require Comment on Approve", "Settings")]
        [DataMember]
        [WritableValue]
        public bool RequireCommentOnApprove
        {
            get { return requireCommentOnApprove; }
            set
            {
                if (requireCommentOnApprove == value) return;
                this.requireCommentOnApprove = value;
                OnPropertyChanged("RequireCommentOnApprove");
            }
        }

        [BooleanPropertyHidden("IsSimple", false)]
        [PropertyClassification(20, "Require Comment on Reject", "Settings")]
        [DataMember]
        [WritableValue]
        public bool RequireCommentOnReject
        {
            get { return requireCommentOnReject; }
            set
            {
                if (requireCommentOnReject == value) return;
                this.requireCommentOnReject = value;
                OnPropertyChanged("RequireCommentOnReject");
            }
        }

        [PropertyClassification(31, "Is an Escalation Level", "Settings")]
        [DataMember]
        [WritableValue]
        public bool IsEscalationLevel
        {
            get { return isEscalationLevel; }
            set
            {
                if (isEscalationLevel == value) return;
                this.isEscalationLevel = value;
                OnPropertyChanged("IsEscalationLevel");
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    [DataContract]
    [Writable]
    public sealed class ApproverInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// A new approver is of the User type with an empty name, so Name is null only if null is
        /// assigned.
        /// </summary>
        ApproverType type = ApproverType.User;
        string name = string.Empty;

        [DataMember]
        [WritableValue]
        public ApproverType Type
        {
            get { return type; }
            set
            {
                if (type == value) return;
                this.type = value;
                OnPropertyChanged("Type");
            }
        }

        [DataMember]
        [WritableValue]
        public string Name
        {
            get { return name; }
            set
            {
                // String equality compares by value, so assigning equal text raises no event.
                if (name == value) return;
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

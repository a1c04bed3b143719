/*
 * One level of an approval chain. It holds who must approve, an optional rule deciding whether the
 * level applies, an optional time limit with the action to take on timeout, and comment and
 * notification settings. Setters raise PropertyChanged, most only when the value actually changes.
 * The Get*Approvers helpers expand Approvers through ApprovalsHelper.ExpandApprovals and filter
 * the result. CreateApprovalRule registers the per-level rule that ApprovalChainRuleBehavior later
 * resolves by splitting its id at the dot, and IsLevelValid combines that rule's result with the
 * time check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <inheritdoc />
    [DataContract]
    [Writable]
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public sealed class ApprovalData : INotifyPropertyChanged
    {
        /// <summary>
        /// Each new instance gets its own GUID, so levels are told apart within Levels; ToEntity
        /// overwrites it with the DTO's id.
        /// </summary>
        private string approvalDataId = Guid.NewGuid().ToString();

        private int level;

        private ApproverInfo[] approvers;

        private TimeSpan? timeToApprove;

        /// <summary>
        /// Defaults to tick zero in UTC, not to the moment the level object was created.
        /// </summary>
        private DateTime createdOnDate = new DateTime(0, DateTimeKind.Utc);

        private string ruleId;

        /// <inheritdoc />
        [DataMember]
        [WritableValue]
        public string RuleId
        {
            get { return this.ruleId; }
            set
            {
                this.ruleId = value;
                this.OnPropertyChanged();
            }
        }


        /// <summary>
        /// A unique identifier used to idetify each level in the "Levels"
        /// </summary>
        [DataMember]
        [WritableValue]
        public string ApprovalDataId
        {
            get { return this.approvalDataId; }
            set
            {
                this.approvalDataId = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the array of users and groups.
        /// </summary>
        /// <value>The approvers array.</value>
        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public ApproverInfo[] Approvers
        {
            get { return approvers; }
            set 
            { 
                approvers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the time to approve.
        /// </summary>
        /// <value>The time to approve.</value>
        [PropertyClassification(30, "Time to Approve", new[] { "Approvers" })]
        [PropertyHiddenByValue("SpecifyTimeToApprove", false)]
        [DataMember]
        [WritableValue]
        public TimeSpan? TimeToApprove
        {
            get { return this.timeToApprove; }
            set
            {
                // Equal values, including two nulls, return early so no change event fires.
                if (this.timeToApprove == value)
                {
                    return;
                }

                this.timeToApprove = value;
                this.OnPropertyChanged();
            }
        }

        public string[] GetAllApprovers
        {
            get
            {
                // Unlike the two filtered properties below, this keeps entries of every approver
                // type and drops only null entries, returning each entry's first item.
                return ApprovalsHelper.ExpandApprovals(Approvers)
                    .Where(a => a != null)
                    .Select(x => x.Item1)
                    .ToArray();

            }
        }

        [PropertyHidden]
        public string[] GetAccountApprovers
        {
            get
            {
                // Keeps only expanded entries whose type is User and returns their first item.
                return ApprovalsHelper.ExpandApprovals(Approvers)
                    .Where(a => a.Item2 == ApproverType.User)
                    .Select(x => x.Item1)
                    .ToArray();
            }
        }

        [PropertyHidden]
        public string[] GetGroupApprovers
        {
            get
            {
                // Same as GetAccountApprovers, but keeps only Group entries.
                return ApprovalsHelper.ExpandApprovals(Approvers)
                    .Where(a => a.Item2 == ApproverType.Group)
                    .Select(x => x.Item1)
                    .ToArray();
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public DateTime CreatedOnDate
        {
            get { return this.createdOnDate; }
            set
            {
                this.createdOnDate = value;
                this.OnPropertyChanged();
            }
        }

        [PropertyHidden]
        public bool HasApprovers
        {
            get
            {
                var validApprovers = ApprovalsHelper.ExpandApprovals(Approvers);
                // True only when expansion yields a non-null, non-empty array.
                return validApprovers != null && validApprovers.Length != 0;  
            }
        }



        public static string CreateApprovalRule(string folderId, string approvalChainId, string approvalChainName, string levelId, int levelNumber)
        {
            // The id is deterministic: chain "c1" and level "L2" give "c1.L2", the form
            // ApprovalChainRuleBehavior splits at the first dot.
            string ruleId = approvalChainId + "."+ levelId;
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            // An existing registration is left untouched, so the call is idempotent and just
            // returns the id.
            if (orm.Fetch(ruleId) == null)
            {
                Rule newRule = new Rule();
                // Binding this behavior makes the new rule take its inputs from the chain's data
                // descriptions and keeps its actions disabled.
                newRule.SetRuleBehaviorType(typeof(ApprovalChainRuleBehavior));
                newRule.Id = ruleId;

                ElementRegistration elementRegistration = new ElementRegistration();
                elementRegistration.ElementAttribute = new[] { ElementType.Rule };
                elementRegistration.EntityFolderID = folderId;
                // The display name is the chain name plus the level number, e.g. "Expenses 2".
                elementRegistration.EntityName = $"{approvalChainName} {levelNumber}";
                elementRegistration.ComponentRegistrationId = newRule.Id;

                // The registration and the serialized rule are saved together under the current
                // user's context.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), elementRegistration, newRule.Write());
            }
            return ruleId;
        }

        public bool IsLevelValid()
        {
            // Both checks run unconditionally, and && is applied only to their stored results, so
            // the rule is run even when the time check already fails.
            var isCorrectRuleResult = IsCorrectRuleResult();
            var isTimeNotExpired = IsTimeNotExpired();
            return isCorrectRuleResult && isTimeNotExpired;
        }

        private bool IsCorrectRuleResult()
        {
            if (string.IsNullOrEmpty(RuleId))
            {
                // A level without a rule counts as satisfied.
                return true;
            }

            // Runs the rule by id on every call and casts the engine's result to bool.
            return (bool)RuleEngine.RunRule(RuleId);
        }

        private bool IsTimeNotExpired()
        {
            if (TimeToApprove.HasValue)
            {
                // Compares against local time. With CreatedOnDate at 10:00 and a 2-hour limit,
                // this returns false before 12:00 and true from 12:00 on.
                return (CreatedOnDate.Add(TimeToApprove.Value) <= DateTime.Now);
            }

            // Without a time limit, the check passes.
            return true;
        }


        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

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
                // Uses an explicit name rather than CallerMemberName, so the string must match the
                // property name for bindings to update.
                OnPropertyChanged("ActionToTakeOnTimeout");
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
                if (howMany == value) return;
                this.howMany = value;
                OnPropertyChanged("HowManyApprovers");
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

        /// <summary>
        /// When the approvers of this level are notified: on rejection (the default), on
        /// completion, after each approval, or never.
        /// </summary>
        [PropertyClassification(32, "Notify Approvers", "Settings")]
        [DataMember]
        [WritableValue]
        public NotifyWhen NotificationPolicy
        {
            get { return notificationPolicy; }
            set
            {
                if (notificationPolicy == value) return;
                this.notificationPolicy = value;
                OnPropertyChanged("NotificationPolicy");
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

        /// <summary>
        /// Controls whether TimeToApprove and ActionToTakeOnTimeout are shown, through their
        /// PropertyHiddenByValue attributes. It does not clear TimeToApprove, so IsTimeNotExpired
        /// still uses a stored limit while this is false.
        /// </summary>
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

        /// <summary>
        /// With these defaults, a new level requires all approvers, rejects on timeout, notifies on
        /// rejection, needs no comments and specifies no time to approve.
        /// </summary>
        TimeOutAction actionToTakeOnTimeout = TimeOutAction.Rejected;

        HowManyApprovers howMany = HowManyApprovers.All;

        bool isEscalationLevel = false;

        NotifyWhen notificationPolicy = NotifyWhen.OnRejection;

        bool requireCommentOnApprove = false;

        bool requireCommentOnReject = false;

        bool specifyTimeToApprove = false;
    }

}

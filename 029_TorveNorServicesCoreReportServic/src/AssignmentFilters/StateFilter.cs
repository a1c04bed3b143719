/*
 * Filters assignments by their state column. Each boolean setting that is on adds one equality
 * test against a fixed state text. The tests are grouped in one OR set, and that set is appended
 * to the statement's top-level conditions. If no setting is on, nothing is appended and rows in
 * every state pass. IsExpired is the only setting that starts as true, so a new filter matches
 * only expired assignments until it is changed. Every setter stores the value and raises
 * OnPropertyChanged only when the value actually changes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class StateFilter : BaseORMReportFilter<Assignment>
    {
        internal const string STATE_FIELD_NAME = "state";

        public override void Apply(CompositeSelectStatement statement)
        {
            // The column is qualified with the table name so it stays unambiguous when other
            // filters have added joins.
            string stateFieldName = $"{this.TableName}.{STATE_FIELD_NAME}";
            // For example, with IsCurrent and IsLate on and IsExpired off, the set holds state =
            // 'Current' OR state = 'Late'.
            OrWhereSet statesSet = new OrWhereSet();
            if (IsPendingDate)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Pending Date"));
            if (IsContainerStatePending)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Pending State Change"));
            if (IsCurrent)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Current"));
            if (IsWarn)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Warn"));
            if (IsLate)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Late"));
            if (IsEscalated)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Escalated"));
            if (IsCompleted)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Completed"));
            if (IsExpired)
                statesSet.WhereConditions.Add(new FieldWhereCondition(stateFieldName, QueryMatchType.Equals, "Expired"));
            
            // An empty OR set is not added, so turning every setting off removes the state filter
            // entirely instead of adding an empty group.
            if (statesSet.WhereConditions.Count > 0)
                statement.WhereConditions.WhereConditions.Add(statesSet);
        }

        private bool isPendingDate = false;

        [PropertyClassification(new[] { "Settings" }, "Pending Date", 0)]
        [WritableValue]
        public bool IsPendingDate
        {
            get { return isPendingDate; }
            set { if (isPendingDate != value) { isPendingDate = value; OnPropertyChanged("IsPendingDate"); } }
        }

        private bool isContainerStatePending = false;

        [PropertyClassification(new[] { "Settings" }, "Pending State Change", 1)]
        [WritableValue]
        public bool IsContainerStatePending
        {
            get { return isContainerStatePending; }
            set { if (isContainerStatePending != value) { isContainerStatePending = value; OnPropertyChanged("IsContainerStatePending"); } }
        }

        private bool isCurrent = false;

        [PropertyClassification(new[] { "Settings" }, "Current", 2)]
        [WritableValue]
        public bool IsCurrent
        {
            get { return isCurrent; }
            set { if (isCurrent != value) { isCurrent = value; OnPropertyChanged("IsCurrent"); } }
        }

        private bool isWarn = false;

        [PropertyClassification(new[] { "Settings" }, "Warn", 3)]
        [WritableValue]
        public bool IsWarn
        {
            get { return isWarn; }
            set { if (isWarn != value) { isWarn = value; OnPropertyChanged("IsWarn"); } }
        }

        private bool isLate = false;

        [PropertyClassification(new[] { "Settings" }, "Late", 4)]
        [WritableValue]
        public bool IsLate
        {
            get { return isLate; }
            set { if (isLate != value) { isLate = value; OnPropertyChanged("IsLate"); } }
        }

        private bool isEscalated = false;

        [PropertyClassification(new[] { "Settings" }, "Escalated", 5)]
        [WritableValue]
        public bool IsEscalated
        {
            get { return isEscalated; }
            set { if (isEscalated != value) { isEscalated = value; OnPropertyChanged("IsEscalated"); } }
        }

        private bool isCompleted = false;

        [PropertyClassification(new[] { "Settings" }, "Completed", 6)]
        [WritableValue]
        public bool IsCompleted
        {
            get { return isCompleted; }
            set { if (isCompleted != value) { isCompleted = value; OnPropertyChanged("IsCompleted"); } }
        }

        /// <summary>
        /// This default of true is the reason a freshly created filter restricts the report to
        /// expired assignments.
        /// </summary>
        private bool isExpired = true;

        [PropertyClassification(new[] { "Settings" }, "Expired", 7)]
        [WritableValue]
        public bool IsExpired
        {
            get { return isExpired; }
            set { if (isExpired != value) { isExpired = value; OnPropertyChanged("IsExpired"); } }
        }
    }
}

/*
 * Holds the editable settings of a report job: a job name, a report picked from registrations, and
 * recipients given as accounts and/or groups. It derives from AbstractJobData and reports its
 * problems through GetValidationIssues, where the recipient rule can look at both lists at once.
 * Changing either recipient list raises changes for both, so a grid showing the either-or error
 * refreshes both fields together.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.validation;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [CategoryClassification(-100, new string[] { "Name" })]
    public class SendReportData : AbstractJobData, IValidationSource
    {

        public SendReportData() { }
        // Attaches the composite context provider that AbstractJobData exposes as Provider.
        public SendReportData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }


        private string jobName;
        // Uses the overload that takes the order first and sits in the "Name" category. Unlike the
        // other fields, its setter raises no change event.
        [PropertyClassification(0, "Scheduled Job Name", new string[] { "Name" })]
        public string JobName
        {
            get
            {
                return jobName;
            }
            set
            {
                jobName = value;
            }
        }

        private string[] accounts;
        [PropertyClassification(new string[] { "Report Job Information" }, "Account", 1)]
        [SelectAccountsEditor]
        public string[] Accounts
        {
            get
            {
                return accounts;
            }
            // Both names are raised because the either-or check reads both lists. Raising only
            // Accounts would leave a stale error on Groups.
            set
            {
                accounts = value;
                OnPropertyChanged("Accounts");
                OnPropertyChanged("Groups");
            }
        }

        private string[] groups;
        [PropertyClassification(new string[] { "Report Job Information" }, "Group", 2)]
        [SelectGroupsEditor]
        public string[] Groups
        {
            get
            {
                return groups;
            }
            set
            {
                groups = value;
                OnPropertyChanged("Accounts");
                OnPropertyChanged("Groups");
            }
        }

        private string reportId;
        [PropertyClassification(new string[] { "Report Job Information" }, "Report", 0)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Report })]
        public string ReportId
        {
            get
            {
                return reportId;
            }
            set
            {
                reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        [PropertyClassification(new string[] { "Report Job Information" }, "Requeue if Job Fails", 3)]
        public override bool RequeueFailedAction
        {
            get
            {
                return base.RequeueFailedAction;
            }

            set
            {
                base.RequeueFailedAction = value;
            }
        }

        [PropertyClassification(new string[] { "Report Job Information" }, "Create Task if Job Fails", 3)]
        public override bool CreateTaskOnJobFailure
        {
            get
            {
                return base.CreateTaskOnJobFailure;
            }

            set
            {
                base.CreateTaskOnJobFailure = value;
            }
        }

        // Builds a fresh list on every call and returns it as an array, which is empty when valid.
        // The recipient check fails only when both lists are null or empty. For example, Accounts
        // null and Groups [] yield two Fatal issues with the same text, one tagged "Groups" and
        // one tagged "Accounts", so each field is marked. A null or empty ReportId adds a third
        // issue.
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (Accounts == null || Accounts.Length < 1)
            {
                if (Groups == null || Groups.Length < 1)
                {
                    validationIssues.Add(new ValidationIssue(this, "Select either Group or Account", null, BreakLevel.Fatal, "Groups"));
                    validationIssues.Add(new ValidationIssue(this, "Select either Group or Account", null, BreakLevel.Fatal, "Accounts"));
                }
            }
            if (string.IsNullOrEmpty(ReportId))
            {
                validationIssues.Add(new ValidationIssue(this, "Report is Required Field", null, BreakLevel.Fatal, "ReportId"));
            }
            return validationIssues.ToArray();
        }
    }
}

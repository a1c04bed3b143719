/*
 * Runs a scheduled report job by starting the flow named "Send Report" with a report id and a
 * recipient list. RunScheduledItem finds that flow among the configurations in a fixed folder. It
 * builds recipients by taking account entries as given and expanding each group name into its
 * members' email addresses. GetValidationIssues applies the same either-or recipient rule and
 * report check as the report data class. Setters raise PropertyChanged through the local helper.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [Writable]
    public class SendReportJob : IScheduledItem, IValidationSource, INotifyPropertyChanged
    {
        /// <summary>
        /// The flow is looked up by this exact name, and the two field names below key the
        /// DataPairs passed to it.
        /// </summary>
        public const string SEND_REPORT_FLOW_NAME = "Send Report";
        public const string REPORT_ID_FIELD_NAME = "ReportId";
        public const string EMAIL_TO_FIELD_NAME = "EmailTo";

        public SendReportJob(string[] accounts, string[] groups, string reportId)
        {
            this.accounts = accounts;
            this.groups = groups;
            this.reportId = reportId;
        }

        public SendReportJob()
        {}

        public override string ToString()
        {
            return string.Format("Send Report Job");
        }

        [WritableValue]
        private string[] accounts;
        [PropertyClassification(new string[]
        {
            "Send Report Job Information"
        }, "Account", 1)]
        [SelectAccountsEditor]
        public string[] Accounts
        {
            get
            {
                return this.accounts;
            }
            set
            {
                // Both names are raised so bound views re-check the either-or recipient rule on
                // each field.
                this.accounts = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
            }
        }

        [WritableValue]
        private string[] groups;

        [PropertyClassification(new string[]
        {
            "Send Report Job Information"
        }, "Group", 2)]
        [SelectGroupsEditor]
        public string[] Groups
        {
            get
            {
                return this.groups;
            }
            set
            {
                this.groups = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
            }
        }

        [WritableValue]
        private string reportId;

        [PropertyClassification(new string[]
        {
            "Send Report Job Information"
        }, "Report", 0)]
        [ElementRegistrationPickerEditor(new ElementType[]
        {
            ElementType.Report
        })]
        public string ReportId
        {
            get
            {
                return this.reportId;
            }
            set
            {
                this.reportId = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("ReportId"));
            }
        }

        public string ShortTypeName { get { return "Send Report Job"; } }

        public bool IsHidden { get { return false; } }
        
        #region Log
        Log log = new Log(typeof(SendReportJob));
        #endregion Log

        #region PublicMethods

        /// <summary>
        /// Executes the scheduled job. Uses the groups, accounts and report ID of this job and runs the SendReport flow.
        /// </summary>
        public void RunScheduledItem()
        {
            // Searches the fixed folder id as the current user and keeps only entries flagged as
            // flows. It then takes the first, so if several flows share the name, the search order
            // decides which one runs.
            ElementRegistration elementRegistration = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(UserContextHolder.GetCurrent(),
                "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", SEND_REPORT_FLOW_NAME)
                .Where(e => e.ElementAttribute.Contains(ElementType.Flow)).FirstOrDefault();
            // A missing flow only logs a warning and returns, so the scheduled run ends without
            // raising an error.
            if (elementRegistration == null)
            {
                log.Warn("SendReport flow not found in System Defaults folder");
                return;
            }
            log.Debug("Running SendReport flow");
            // The recipients are computed at run time, so group membership changes made since the
            // job was saved are picked up.
            FlowEngine.Start(elementRegistration.ComponentRegistrationId, new DataPair[] {
                new DataPair(REPORT_ID_FIELD_NAME, reportId),
                new DataPair(EMAIL_TO_FIELD_NAME, GetEmailToFromAccountAndGroup())
            });            
        }

        /// <summary>
        /// Account entries are copied as given, without lookup. Groups are resolved by name under a
        /// system user context and replaced by their members' addresses. Duplicates are dropped at
        /// the end with the default string comparison, so entries that differ only in case both
        /// remain. Example: Accounts ["a@x"] and a group with members a@x and b@x give ["a@x",
        /// "b@x"]. With both lists empty the result is an empty array.
        /// </summary>
        private string[] GetEmailToFromAccountAndGroup()
        {
            List<string> email = new List<string>();
            if (Accounts != null && Accounts.Count() > 0)
            {
                email.AddRange(Accounts.ToList());
            }
            if (Groups != null && Groups.Count() > 0)
            {
                // Looks up every group name first, building the full list before any members are
                // read.
                List<TorveNor.ServiceLayer.Services.Accounts.Group> groupList = Groups.Select(group => GroupService.Instance.GetByGroupName(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), group)).ToList();
                foreach (var group in groupList)
                {
                    // This uses each group returned by the name lookup, and a name with no match is
                    // skipped.
                    if (group == null)
                    {
                        log.Warn("SendReport group not found; skipping it");
                        continue;
                    }
                    var accounts = GroupService.Instance.GetAccountsForGroup(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), group.GroupId);
                    email.AddRange(accounts.Select(account => account.EmailAddress));
                }
            }
            return email.Distinct().ToArray();
        }
        #endregion PublicMethods

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached and forwards the given sender
        /// unchanged.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(sender, args);
            }
        }

        /// <summary>
        /// Same rule as the report data class: both recipient lists empty gives two Fatal issues,
        /// one per field. An empty ReportId adds one issue keyed by REPORT_ID_FIELD_NAME.
        /// </summary>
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
                validationIssues.Add(new ValidationIssue(this, "Report is Required Field", null, BreakLevel.Fatal, REPORT_ID_FIELD_NAME));
            }
            return validationIssues.ToArray();
        }
    }
}

/*
 * Holds the two names for cloning an existing instance and reports whether they may be used. The
 * constructor reads the source instance's data from its folder and proposes names by adding
 * "copy_" in front of the source instance and database names. Each property setter raises
 * PropertyChanged so that bound views refresh. GetValidationIssues checks each name independently,
 * combining format rules with lookups of existing instances for the current user context.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    public class CloneInstanceUI : IValidationSource, INotifyPropertyChanged {
        private string instanceName;
        private string databaseName;
        /// <summary>
        /// Source data read once in the constructor and used only there to derive the proposed
        /// names.
        /// </summary>
        private readonly InstanceData cloneInstanceData;

        public CloneInstanceUI(Folder.Folder instanceFolder) {
            cloneInstanceData = InstanceData.GetFromFolder(instanceFolder);
            // For a source instance "Sales" with database "SalesDB", the proposed names are
            // "copy_Sales" and "copy_SalesDB". Assigning through the properties raises
            // PropertyChanged, but no handler can be attached yet.
            InstanceName = "copy_" + cloneInstanceData.InstanceName;
            DatabaseName = "copy_" + cloneInstanceData.DatabaseName;
        }

        [PropertyClassification(new[] { "Information" }, "New Instance name", 0)]
        public string InstanceName {
            get { return instanceName; }
            set {
                instanceName = value;
                OnPropertyChanged("InstanceName");
            }
        }

        [PropertyClassification(new[] { "Information" }, "New Database Name", 1)]
        public string DatabaseName {
            get { return databaseName; }
            set {
                databaseName = value;
                OnPropertyChanged("DatabaseName");
            }
        }


        /// <summary>
        /// Collects every issue instead of stopping at the first one. All issues are Fatal and
        /// carry the property name, so each can be tied to its field. An empty array means both
        /// names passed.
        /// </summary>
        public ValidationIssue[] GetValidationIssues() {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            
            // check instance name for valid identifier
            if (string.IsNullOrEmpty(InstanceName)) {
                issues.Add(new ValidationIssue(this, "Instance name is required field", "Instance name is not specified", BreakLevel.Fatal, "InstanceName"));
            }
            else {
                // The existence lookup still runs when the format check fails, so one name can
                // produce two issues.
                string error = StringUtils.ValidateDataTypeName(InstanceName);
                if (!string.IsNullOrEmpty(error)) {
                    issues.Add(new ValidationIssue(this, error, "Instance name is invalid", BreakLevel.Fatal, "InstanceName"));
                }
                
                // A non-null result for the current user context means the name is already taken.
                InstanceData instanceDataByName = InstanceService.Instance.GetInstanceByName(UserContextHolder.GetCurrent(), InstanceName);
                if (instanceDataByName != null) {
                    issues.Add(new ValidationIssue(this, "The instance with the same name exists already", null, BreakLevel.Fatal, "InstanceName"));    
                }
            }
            // check database name for valid identifier
            if (string.IsNullOrEmpty(DatabaseName)) {
                issues.Add(new ValidationIssue(this, "Database name is required field", "Database name is not specified", BreakLevel.Fatal, "DatabaseName"));
            }
            else {
                // The database name is checked against the database driver's identifier rule, not
                // the data type name rule used for the instance name.
                string error = DatabaseDriver.ValidateIdentifier(DatabaseName);
                if (!string.IsNullOrEmpty(error)) {
                    issues.Add(new ValidationIssue(this, error, "Database name is not valid", BreakLevel.Fatal, "DatabaseName"));
                }
                
                InstanceData instanceDataByDB = InstanceService.GetInstanceByDatabaseName(UserContextHolder.GetCurrent(), DatabaseName);
                // The literal "Decisions" is rejected even without a matching instance. The
                // comparison is case-sensitive, so "decisions" passes this check.
                if (instanceDataByDB != null || DatabaseName == "Decisions") {
                    issues.Add(new ValidationIssue(this, "The instance with the same database name exists already", null, BreakLevel.Fatal, "DatabaseName"));
                }
            }
            return issues.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when at least one handler is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

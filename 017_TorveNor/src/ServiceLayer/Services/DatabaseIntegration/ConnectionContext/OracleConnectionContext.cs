/*
 * Collects settings for a new Oracle connection and packs them into a connection string via
 * DatabaseDataService.CreateConnectionString. Setters raise PropertyChanged only when the value
 * actually changes, except Password, which is a plain auto-property. UseTNS selects the mode. When
 * it is true, HostName and Port are hidden and GetValidationIssues ignores them. When it is false,
 * both must be non-empty. DatabaseName and UserName are always required through attributes, while
 * the host and port rules live in GetValidationIssues because they depend on UseTNS.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    [ValidationRules]
    internal class OracleConnectionContext : IDatabaseConnectionContext, IValidationSource, System.ComponentModel.INotifyPropertyChanged
    {
        private bool useTNS;
        private string databaseName;
        private string userName;
        private string hostName;
        private string port;

        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // All six keys are sent whatever the mode, so Host and Port travel along even when
                // UseTNS is true.
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["Use TNS"] = UseTNS;
                data["Database Name"] = DatabaseName;
                data["User Name"] = UserName;
                data["Password"] = Password;
                data["Host"] = HostName;
                data["Port"] = Port;

                return DatabaseDataService.Instance.CreateConnectionString(DataBaseTypeEnum.ORACLE, data.ToDataPairArray());
            }
        }

        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "Use TNS", 0)]
        public bool UseTNS
        {
            get
            {
                return this.useTNS;
            }
            set
            {
                // Equality guard: assigning the current value raises no event.
                if (this.useTNS == value)
                    return;

                this.useTNS = value;
                // HostName and Port visibility depends on this value, so listeners are told when
                // the mode flips.
                this.OnPropertyChanged(nameof(UseTNS));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "Database Name", 1)]
        [RequiredProperty("Server Name is Required Field")]
        public string DatabaseName
        {
            get
            {
                return this.databaseName;
            }
            set
            {
                if (this.databaseName == value)
                    return;

                this.databaseName = value;
                this.OnPropertyChanged(nameof(DatabaseName));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "User Name", 2)]
        [RequiredProperty("User Name is Required Field")]
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                if (this.userName == value)
                    return;

                this.userName = value;
                this.OnPropertyChanged(nameof(UserName));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "Password", 3)]
        [PasswordText]
        public string Password { get; set; }
        
        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "Host Name", 4)]
        [PropertyHiddenByValue("UseTNS",true)]
        public string HostName
        {
            get
            {
                return this.hostName;
            }
            set
            {
                if (this.hostName == value)
                    return;

                this.hostName = value;
                this.OnPropertyChanged(nameof(HostName));
            }
        }
        [PropertyClassification(new string[] { "New Connection", "Oracle Server" }, "Port", 5)]
        [PropertyHiddenByValue("UseTNS", true)]
        public string Port
        {
            get
            {
                return this.port;
            }
            set
            {
                if (this.port == value)
                    return;

                this.port = value;
                this.OnPropertyChanged(nameof(Port));
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Example: UseTNS false, HostName "" and Port "1521" gives one Fatal issue, for
            // HostName. With UseTNS true the result is empty whatever host and port hold.
            if (!UseTNS && string.IsNullOrEmpty(HostName))
            {
                issues.Add(new ValidationIssue(this, "Host Name is required", "Host Name is not defined", BreakLevel.Fatal, nameof(HostName)));
            }
            if (!UseTNS && string.IsNullOrEmpty(Port))
            {
                issues.Add(new ValidationIssue(this, "Port is required", "Port is not defined", BreakLevel.Fatal, nameof(Port)));
            }

            // An empty array, never null, means no issues.
            return issues.ToArray();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so a subclass can hook notifications. Without subscribers nothing is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Collects settings for a new PostgreSQL connection and packs them into a connection string via
 * DatabaseDataService.CreateConnectionString. Each setter raises PropertyChanged only on a real
 * change. Two toggles drive the conditional fields. WindowsAuthentification, true by default,
 * hides UserName and Password. UseSSL reveals SSLMode, a dropdown of four modes.
 * GetValidationIssues enforces what the attributes cannot: UserName is needed when Windows
 * authentication is off, and SSLMode when SSL is on. Password is never required.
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
    internal class PostgresConnectionContext : IDatabaseConnectionContext, IValidationSource, System.ComponentModel.INotifyPropertyChanged
    {
        private string serverName;
        private string databaseName;
        private string userName;
        private string password;
        /// <summary>
        /// Starts true, so a fresh context opens with integrated security and the credential fields
        /// hidden.
        /// </summary>
        private bool windowsAuthentification = true;
        private bool useSSL;
        private string sslMode;

        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // All seven keys are always sent, even credentials under integrated security or
                // SSLMode with SSL off. Both flags go in as boxed bools.
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["Initial Catalog"] = DatabaseName;
                data["Data Source"] = ServerName;
                data["Integrated Security"] = WindowsAuthentification;
                data["User Name"] = UserName;
                data["Password"] = Password;
                data["UseSSL"] = UseSSL;
                // Stays null until a mode is chosen, and is passed as null in that case.
                data["SSLMode"] = SSLMode;
                return DatabaseDataService.Instance.CreateConnectionString(DataBaseTypeEnum.POSTGRES, data.ToDataPairArray());
            }
        }

        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "Server Name", 0)]
        [RequiredProperty("Server Name is Required Field")]
        public string ServerName
        {
            get
            {
                return this.serverName;
            }
            set
            {
                if (this.serverName == value)
                    return;

                this.serverName = value;
                this.OnPropertyChanged(nameof(ServerName));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "Database Name", 1)]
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
        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "Windows Authentication", 2)]
        public bool WindowsAuthentification
        {
            get
            {
                return this.windowsAuthentification;
            }
            set
            {
                // Same guard as the other setters, written as a positive check: no event when the
                // value is unchanged.
                if (this.windowsAuthentification != value)
                {
                    this.windowsAuthentification = value;
                    this.OnPropertyChanged(nameof(WindowsAuthentification));
                }
            }
        }

        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "User Name", 3)]
        [PropertyHiddenByValue("WindowsAuthentification", true)]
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
        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "Password", 4)]
        [PropertyHiddenByValue("WindowsAuthentification", true)]
        [PasswordText]
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                if (this.password == value)
                    return;

                this.password = value;
                this.OnPropertyChanged(nameof(Password));
            }
        }
        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "Use SSL", 5)]
        public bool UseSSL
        {
            get
            {
                return this.useSSL;
            }
            set
            {
                if (this.useSSL == value)
                    return;

                this.useSSL = value;
                this.OnPropertyChanged(nameof(UseSSL));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "PostgreSQL  Server" }, "SSL Mode", 6)]
        [PropertyHiddenByValue("UseSSL", false)]
        [SelectStringEditor(new string[] { "Disable", "Allow", "Prefer", "Require"}, SelectStringEditorType.DropdownList, false)]
        public string SSLMode
        {
            get
            {
                return sslMode;
            }
            set
            {
                if (this.sslMode == value)
                    return;

                this.sslMode = value;
                this.OnPropertyChanged(nameof(SSLMode));
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Example: WindowsAuthentification false, UserName null, UseSSL true and SSLMode
            // "Require" gives one Fatal issue, for UserName. Turning Windows authentication back
            // on clears it.
            if (!WindowsAuthentification  && string.IsNullOrEmpty(UserName))
            {
                issues.Add(new ValidationIssue(this, "User Name is required", "User Name is not defined", BreakLevel.Fatal, nameof(UserName)));
            }
            // An SSLMode left over while UseSSL is false is not checked.
            if (UseSSL && string.IsNullOrEmpty(SSLMode))
            {
                issues.Add(new ValidationIssue(this, "SSL Mode is required", "SSL Mode is not defined", BreakLevel.Fatal, nameof(SSLMode)));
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

/*
 * Collects what a user enters for a new SQL Server connection and turns it into a connection
 * string through DatabaseDataService. Each editable property raises PropertyChanged only when its
 * value actually changes. The PropertyHiddenByValue attributes tie the visibility of User Name and
 * Password to WindowsAuthentification. Server Name and Database Name are required by attribute,
 * and the conditional rule for User Name is checked on demand.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    /// <summary>
    /// Settings for a new SQL Server (or Azure SQL) connection. User Name is required only when
    /// Windows Authentication is off, so it is checked in GetValidationIssues rather than by
    /// RequiredProperty.
    /// </summary>
    [ValidationRules]
    internal class MSSqlConnectionContext : IDatabaseConnectionContext, IValidationSource, System.ComponentModel.INotifyPropertyChanged
    {
        private string serverName;
        private string databaseName;
        private string userName;
        private string password;
        /// <summary>
        /// Starts as true, so a new connection opens with User Name and Password hidden.
        /// </summary>
        private bool windowsAuthentification = true;
        private bool useSSL;

        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // Rebuilt on every read; the driver reads User Name and Password only with
                // integrated security off.
                Dictionary<string, object> data = new Dictionary<string, object>();
                // The keys are the names CreateConnectionString receives for MSSQL. Values go in
                // unchanged, so a null name or password stays null and the two flags stay booleans
                // rather than text.
                data["Initial Catalog"] = DatabaseName;
                data["Data Source"] = ServerName;
                data["Integrated Security"] = WindowsAuthentification;
                data["User Name"] = UserName;
                data["Password"] = Password;
                data["UseSSL"] = UseSSL;
                // ToDataPairArray turns the dictionary into the pair array that
                // CreateConnectionString takes. The property is hidden from the editor because it
                // is derived, not entered.
                return DatabaseDataService.Instance.CreateConnectionString(DataBaseTypeEnum.MSSQL, data.ToDataPairArray());
            }
        }

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "Server Name", 0)]
        [RequiredProperty("Server Name is Required Field")]
        public string ServerName
        {
            get
            {
                return this.serverName;
            }
            set
            {
                // A write of the current value returns before the event, so setting ServerName to
                // what it already holds raises nothing. Every setter below follows this pattern.
                if (this.serverName == value)
                    return;

                this.serverName = value;
                this.OnPropertyChanged(nameof(ServerName));
            }
        }

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "Database Name", 1)]
        [RequiredProperty("Database Name is Required Field")]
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

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "Windows Authentication", 2)]
        public bool WindowsAuthentification
        {
            get
            {
                return this.windowsAuthentification;
            }
            set
            {
                // Changing this flag also switches whether GetValidationIssues demands a User
                // Name.
                if (this.windowsAuthentification != value)
                {
                    this.windowsAuthentification = value;
                    this.OnPropertyChanged(nameof(WindowsAuthentification));
                }
            }
        }

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "User Name", 3)]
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

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "Password", 4)]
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

        [PropertyClassification(new string[] { "New Connection", "SQL Server" }, "Use SSL", 5)]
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

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // For example, if WindowsAuthentification is false and UserName is null or empty, the
            // result is one Fatal issue tied to UserName. If the flag is true, the array is empty
            // whatever UserName holds. Password is never checked here, so an empty password
            // passes.
            if (!WindowsAuthentification && string.IsNullOrEmpty(UserName))
            {
                issues.Add(new ValidationIssue(this, "User Name is required", "User Name is not defined", BreakLevel.Fatal, nameof(UserName)));
            }

            // When nothing is wrong, this returns an empty array, never null.
            return issues.ToArray();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached. The sender is this
            // context, and the argument carries the name produced by nameof in the setter.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

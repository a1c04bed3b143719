/*
 * Backs a "New Connection" form, holding the name, database type, agent choice and connection
 * string a user enters, and raising PropertyChanged so fields whose visibility depends on other
 * values can refresh. When the type is not ODBC and no custom string is chosen, it builds a
 * type-specific connection context, wraps it in a ReflectionContextProvider and registers it with
 * the supplied provider. ConnectionString is then read from that sub-context. Changing the type
 * rebuilds the sub-context, and choosing a custom string removes it. GetValidationIssues checks
 * the entries, GetDatabaseData packs them into a DatabaseData, and TestConnection runs a
 * connection test under a temporary system user context.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext
{
    [ValidationRules]
    [CategoryClassification(1, new[] { "New Connection" })]
    public class CreateConnectionContext : INotifyPropertyChanged, IValidationSource, IDatabaseDataContext
    {
        string _connectionName;
        // Holds only the user-typed string; it is what ConnectionString returns whenever
        // IsConnectionStringVisible is true.
        string connectionString = null;
        bool useCurrentDatabase = false;
        string agentName;
        bool useAgent;
        // An explicitly set agent id that overrides the name lookup in AgentId; it is cleared when
        // the agent name changes or agent use is switched off.
        string agentId;
        // Defaults to MSSQL, so the provider constructor starts the form with a SQL Server
        // connection context.
        DataBaseTypeEnum dbType = DataBaseTypeEnum.MSSQL;
        bool customConnectionString;
        string flowId;

        // The ReflectionContextProvider currently registered with Provider; it is the one removed
        // before a new sub-context is built or when a custom string is chosen.
        IContextProvider subContextProvider = null;

        public CreateConnectionContext() { }

        // Setting CustomConnectionString to false changes nothing here because the field already
        // defaults to false and the setter returns early. The explicit CreateConnectionDefinition
        // call is what builds the initial MSSQL sub-context. The parameterless constructor leaves
        // Provider null and builds nothing.
        public CreateConnectionContext(BlenderContextProvider provider)
        {
            this.Provider = provider;
            this.CustomConnectionString = false;
            CreateConnectionDefinition();
        }

        protected BlenderContextProvider Provider { get; set; }

        [PropertyClassification(new[] { "New Connection" }, "Connection Name", 0)]
        public string ConnectionName
        {
            get
            {
                return _connectionName;
            }
            set
            {
                if (_connectionName == value)
                {
                    return;
                }

                _connectionName = value;
                this.OnPropertyChanged(nameof(ConnectionName));
            }
        }

        [PropertyClassification(new[] { "New Connection" }, "Database Type", 1)]
        public DataBaseTypeEnum DBType
        {
            get
            {
                return dbType;
            }
            set
            {
                if (dbType == value)
                {
                    return;
                }

                dbType = value;

                // While a custom string is in use, the typed string stays in place and no
                // sub-context is built. One is built for the current type once the custom flag is
                // turned off.
                if (!CustomConnectionString)
                {
                    CreateConnectionDefinition();
                }

                this.OnPropertyChanged(nameof(DBType)); 
                // Both derived flags depend on DBType, so listeners are told they may have changed
                // too.
                this.OnPropertyChanged(nameof(IsConnectionStringVisible));
                this.OnPropertyChanged(nameof(IsODBCSelected));
            }
        }

        [PropertyClassification(new[] { "New Connection" }, "Use Agent", 2)]
        public bool UseAgent
        {
            get { return this.useAgent; }
            set
            {
                if (this.useAgent == value)
                {
                    return;
                }

                this.useAgent = value;

                // Dropping the explicit id means that when agent use is turned back on, the id is
                // resolved again from the kept agent name.
                if (!this.useAgent)
                {
                    this.agentId = null;
                }

                this.OnPropertyChanged(nameof(UseAgent));
            }
        }


        [SelectStringEditor(nameof(Agents), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new[] { "New Connection" }, "Agent", 3)]
        [PropertyHiddenByValue(nameof(UseAgent), false, true)]
        public string AgentName
        {
            get { return this.agentName; }
            set
            {
                if (this.agentName == value)
                {
                    return;
                }

                // Clearing the explicit id makes the AgentId getter resolve the id from the new
                // name on its next read.
                this.agentId = null;
                this.agentName = value;

                this.OnPropertyChanged(nameof(AgentName));
            }
        }


        [PropertyHidden]
        public string AgentId
        {
            get
            {
                // With no agent in use the id is null. An explicitly set id wins. Otherwise the id
                // is looked up on every read by an exact, case-sensitive match on the agent name,
                // and is null when the name is empty or matches no agent.
                if (!this.useAgent)
                {
                    return null;
                }

                if (this.agentId != null)
                {
                    return this.agentId;
                }

                if (!string.IsNullOrEmpty(this.AgentName))
                {
                    var agent = AgentService.Instance.GetAllAgents(UserContextHolder.GetCurrent()).FirstOrDefault(f => string.Equals(f.EntityName, this.AgentName));
                    if (agent != null)
                        return agent.FolderID;
                }

                return null;
            }
            set
            {
                if (this.agentId == value)
                {
                    return;
                }

                this.agentId = value;

                // Setting the id to null also blanks the agent name. The name setter then clears
                // agentId again, which leaves it null.
                if (this.agentId == null)
                {
                    this.AgentName = "";
                    return;
                }


                // A non-null id switches agent use on, so the getter does not return null for it.
                this.UseAgent = true;

                // An existing name is left as it is. When the name is filled in from the lookup,
                // the AgentName setter clears agentId, so later reads resolve the id through the
                // name lookup instead.
                if (string.IsNullOrEmpty(this.AgentName))
                {
                    var agent = AgentService.Instance.GetByID(UserContextHolder.GetCurrent(), this.agentId);
                    this.AgentName = agent?.EntityName;
                }
            }
        }


        [PropertyHidden(true)]
        public string[] Agents
        {
            // Lists the names of every agent returned for the current user context, for use as the
            // Agent dropdown's choices.
            get { return AgentService.Instance.GetAllAgents(UserContextHolder.GetCurrent()).Select(f => f.EntityName).ToArray() ?? new string[0]; }
        }


        [PropertyClassification(new[] { "New Connection" }, "Custom Connection String", 4)]
        [PropertyHiddenByValue(nameof(IsODBCSelected), true, true)]
        public bool CustomConnectionString
        {
            get
            {
                return this.customConnectionString;
            }
            set
            {
                if (this.customConnectionString == value)
                {
                    return;
                }

                this.customConnectionString = value;

                // Turning the custom string on removes the generated sub-context from the
                // provider. Turning it off builds a fresh one for the current DBType, so values
                // entered into the earlier sub-context are not carried over.
                if (this.customConnectionString)
                {
                    ClearConnectionTypeContext();
                }
                else
                {
                    CreateConnectionDefinition();
                }

                this.OnPropertyChanged(nameof(CustomConnectionString));
                this.OnPropertyChanged(nameof(IsConnectionStringVisible));
            }
        }

        [PropertyClassification(new[] { "New Connection" }, "Connection String", 5)]
        [PropertyHiddenByValue(nameof(IsConnectionStringVisible), false, true)]
        public string ConnectionStringCustom
        {
            get
            {
                return this.connectionString;
            }
            set
            {
                if (connectionString == value) return;
                
                connectionString = value;
                OnPropertyChanged(nameof(ConnectionStringCustom));
            }
        }

        [PropertyHidden]
        public string ConnectionString
        {
            get
            {
                // For example, ODBC always uses the typed string whatever the custom flag says.
                // MSSQL with the flag off returns the string produced by the
                // MSSqlConnectionContext held by subContextProvider.
                if (IsConnectionStringVisible)
                {
                    return ConnectionStringCustom;
                }
                else if (subContextProvider != null)
                {
                    // subContextProvider is only ever assigned a ReflectionContextProvider, in
                    // CreateConnectionDefinition, so this cast matches what the class stores.
                    IDatabaseConnectionContext connection = (IDatabaseConnectionContext) ((ReflectionContextProvider) subContextProvider).Target;

                    if (connection != null)
                    {
                        return connection.ConnectionString;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        [PropertyClassification(new[] { "New Connection" }, "ODBC DB Type", 6)]
        [OdbcMetadataFlowPicker]
        [PropertyHiddenByValue(nameof(IsODBCSelected), false, true)]
        public string FlowId
        {
            get
            {
                return this.flowId;
            }
            set
            {
                if (this.flowId != value)
                {
                    this.flowId = value;
                    this.OnPropertyChanged(nameof(FlowId));
                }
            }
        }

        [PropertyHidden]
        public bool IsODBCSelected 
        {
            get
            {
                return this.DBType == DataBaseTypeEnum.ODBC;
            }
        }

        [PropertyHidden]
        public bool IsConnectionStringVisible {
            get
            {
                // True for ODBC or whenever the custom flag is set; validation and
                // ConnectionString both switch on this flag.
                return this.DBType == DataBaseTypeEnum.ODBC || CustomConnectionString;
            } 
        }        
        #region Private Methods
        private void CreateConnectionDefinition()
        {
            IDatabaseConnectionContext idbContext = null;

            // The previous sub-context is removed first, so at most one type-specific context is
            // added to the provider by this method.
            if (subContextProvider != null)
            {
                Provider.RemoveProvider(subContextProvider);
            }

            switch (this.DBType)
            {
                // MSSQL and AZURE share the SQL Server context, and AZURESYNAPSE below also uses
                // it.
                case DataBaseTypeEnum.MSSQL:
                case DataBaseTypeEnum.AZURE:
                    {
                        idbContext = new MSSqlConnectionContext();
                        break;                        
                    }
                case DataBaseTypeEnum.AZURESYNAPSE:
                {
                    idbContext = new MSSqlConnectionContext();
                    break;
                }
                case DataBaseTypeEnum.ORACLE:
                    {
                        idbContext = new OracleConnectionContext();
                        break;
                    }
                case DataBaseTypeEnum.POSTGRES:
                    {
                        idbContext = new PostgresConnectionContext();
                        break;
                    }
                case DataBaseTypeEnum.MYSQL:
                    {
                        idbContext = new MySqlConnectionContext();
                        break;
                    }
            }

            // Types without a case, such as ODBC, get no new sub-context. The old one has still
            // been removed from the provider above.
            if (idbContext != null)
            {
                subContextProvider = new ReflectionContextProvider(idbContext);
                Provider.AddProvider(subContextProvider);
            }
        }

        private void ClearConnectionTypeContext()
        {
            if (subContextProvider != null)
            {
                Provider.RemoveProvider(subContextProvider);
            }
        }
        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is checked for null because raising an event with no subscribers would
            // throw.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IValidationSource Members

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // An empty name produces only the "required" issue. The duplicate and format checks
            // run only when a name is present.
            if (string.IsNullOrEmpty(this.ConnectionName))
            {
                issues.Add(new ValidationIssue(this, "Connection Name is required", "Connection Name is not defined", BreakLevel.Fatal, nameof(ConnectionName)));
            }
            else
            {
                // Validate existing connection with same name
                if (DatabaseDataService.Instance.ExistsDatabaseByName(UserContextHolder.GetCurrent(), this.ConnectionName))
                {
                    string message = $"Connection with the name '{this.ConnectionName}' already exists";
                    issues.Add(new ValidationIssue(this, message, message, BreakLevel.Fatal, nameof(ConnectionName)));
                }

                // Validate name format
                string valid = StringUtils.ValidateTopLevelVariableName(this.ConnectionName);
                // The validator returns its message text, so any non-blank result means the name
                // is invalid, and that text becomes the issue's message.
                if (!string.IsNullOrWhiteSpace(valid))
                {
                    issues.Add(new ValidationIssue(this, valid, "Connection Name Is Invalid", BreakLevel.Fatal, nameof(ConnectionName)));
                }
            }

            // A connection string is required only when the typed field applies. A generated
            // string from the sub-context is not checked here.
            if (IsConnectionStringVisible && string.IsNullOrEmpty(ConnectionStringCustom))
            {
                issues.Add(new ValidationIssue(this, "Connection String is required", "Connection String is not defined", BreakLevel.Fatal, nameof(ConnectionStringCustom)));
            }

            if (this.DBType == DataBaseTypeEnum.ODBC && string.IsNullOrEmpty(this.FlowId))
            {
                issues.Add(new ValidationIssue(this, "Flow is required", "Flow is not defined", BreakLevel.Fatal, nameof(FlowId)));
            }

            // This goes through the AgentId getter, so a name that matches no agent exactly counts
            // as missing. The issue is attached to AgentName because that is the visible field.
            if (this.UseAgent && string.IsNullOrEmpty(this.AgentId))
            {
                issues.Add(new ValidationIssue(this, "Agent is required", "Agent is not defined", BreakLevel.Fatal, nameof(AgentName)));
            }

            return issues.ToArray();
        }

        #endregion

        #region IDatabaseDataContext

        public DatabaseData GetDatabaseData()
        {
            // ConnectionString and AgentId are read through their getters, so the result reflects
            // the custom-string and agent-lookup rules. UseCurrentDatabase is always false.
            return new DatabaseData
            {
                DBType = this.DBType,
                ConnectionString = this.ConnectionString,
                AgentId = this.AgentId,
                FlowId = this.FlowId,
                UseCurrentDatabase = false,
                ConnectionName = this.ConnectionName
            };
        }

        #endregion

        public string TestConnection()
        {
            // Create temporary user context
            var userCtx = new SystemUserContext();
            // The system context is registered before ConnectionString and AgentId are read, so
            // any agent lookup during the test runs under that context.
            UserContextHolder.Register(userCtx);
            string errorMessage;

            try
            {
                // Starts the test asynchronously and returns a request id, which is then polled
                // below.
                var requestID = DatabaseDataService.Instance.StartTestConnection(UserContextHolder.GetCurrent(), DBType, ConnectionString, AgentId, false);
                // Waits up to 1.5 minutes (90 seconds). Only a Failed status yields an error text;
                // any other status returns an empty string.
                errorMessage = DatabaseDataService.Instance.GetRequestStatusWithTimeout(UserContextHolder.GetCurrent(), requestID, TimeSpan.FromMinutes(1.5)) ==
                               RequestStatus.Failed
                                   ? DatabaseDataService.Instance.GetRequestError(UserContextHolder.GetCurrent(), requestID)
                                   : string.Empty;
            }
            catch (Exception exc)
            {
                // Any exception from the service calls becomes the returned message instead of
                // propagating to the caller.
                errorMessage = exc.Message;
            }
            finally
            {
                // Runs on every path, so the temporary context never stays registered after the
                // test.
                UserContextHolder.UnRegister(userCtx, true);
            }

            return errorMessage;
        }
    }
}

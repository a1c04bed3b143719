/*
 * A designer-configurable flow step that runs one SQL statement and routes the flow to a "Done" or
 * "Failed" outcome. Its properties decide which database to use: the current connection, a stored
 * external database record, a custom connection string with an agent, or a transaction handed in
 * from earlier in the flow. Property setters raise change notifications for the computed
 * visibility flags, so changing one setting reshapes what the editor shows. InputData and
 * OutcomeScenarios are rebuilt from the same settings, and Run reads its inputs by those same
 * names. Run either returns nothing or turns the result set into a list, CSV file, Excel file or
 * dynamic rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	/// <summary>
	/// A step that allows you to define a raw query in SQL.
	/// </summary>
	[ShapeImageAndColorProvider(null,"flow step images|database.svg")]
	[CategoryClassification(0, new string[] { "Step Information" })]
	[CategoryClassification(1, new string[] { "Connection Settings" })]
	[CategoryClassification(2, new string[] { "Output Settings" })]
	[CategoryClassification(3, new string[] { "CSV Settings" })]
	[TorveNor.Design.ConfigurationStorage.Attributes.Writable]
	[ValidationRules]
	internal class RawSqlStep : BaseFlowAwareStep, IValidationSource, IAddedToFlow, ISyncStep, IDataConsumer, IWritable
	{

		// These names are the keys Run reads from the step's input data and writes into its
		// result. They must stay equal to the names declared in InputData and OutcomeScenarios, or
		// the mapped values will not be found.
		const String ERROR_PATH = "Failed";
		const String ERROR_MESSAGE_VAR_NAME = "ErrorMessage";

		const string AGENTID_VAR_NAME = "AgentId";
		const string DATABASEID_VAR_NAME = "DatabaseId";
		const string CONNECTION_STRING = "Connection String";
		const string SQL_COMMAND = "SQL Command";
		const string OUTCOME_PATH = "Done";
	    const string TRANSACTION_DATA = "Transaction";

		// Drives most of the step: the visibility flags, the inputs listed in InputData, and the
		// switch in each connection helper all branch on this value.
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private ConnectionOption _connectionOption = default(ConnectionOption);
		[TorveNor.Design.Properties.PropertyClassification(0, "Connection", new string[]
		{
			"Connection Settings"
		})]
		[TorveNor.Design.Properties.PropertyHiddenByValue("UseTransactionData", true, true)]
		public ConnectionOption ConnOption
		{
			get
			{
				return this._connectionOption;
			}
			// Besides its own change event, this raises events for every computed property that
			// reads ConnOption, so the editor re-evaluates which fields are hidden and which
			// inputs the step needs.
			set
			{
				this._connectionOption = value;
				OnPropertyChanged("ConnOption");
				OnPropertyChanged("IsAgentListHidden");
				OnPropertyChanged("IsDatabaseListHidden");
				OnPropertyChanged("UseNotExternalDatabase");
				OnPropertyChanged("UseNotCustomDatabase");
				OnPropertyChanged("InputData");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool useTransactionData = false;
		[TorveNor.Design.Properties.PropertyClassification(1, "Use Transaction Data", new string[]
		{
			"Connection Settings"
		})]
		public bool UseTransactionData
		{
			get
			{
				return this.useTransactionData;
			}
			// Turning this on adds a Transaction input and hides the agent list. In Run it also
			// bypasses the connection option and sends the statement to the transaction's database
			// server.
			set
			{
				this.useTransactionData = value;
				OnPropertyChanged("UseTransactionData");
				OnPropertyChanged("IsAgentListHidden");
				OnPropertyChanged("InputData");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool specifyQueryTimeout = false;
		[TorveNor.Design.Properties.PropertyClassification(0, "Specify Timeout", new string[] { "Advanced" })]
		public bool SpecifyQueryTimeout
		{
			get { return this.specifyQueryTimeout; }
			set
			{
				this.specifyQueryTimeout = value;
				OnPropertyChanged("SpecifyQueryTimeout");
			}
		}
		// Only applied when SpecifyQueryTimeout is true and this is non-null; otherwise the
		// command keeps its default timeout.
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private int? queryTimeout = null;
		[TorveNor.Design.Properties.PropertyClassification(1, "Query Timeout", new string[] { "Advanced" })]
		[TorveNor.Design.Properties.PropertyHiddenByValue("SpecifyQueryTimeout", true, false)]
		public int? QueryTimeout
		{
			get { return this.queryTimeout; }
			set { this.queryTimeout = value; }
		}

		// When true, the external database id comes from the DatabaseId input at run time instead
		// of the DatabaseData picker value.
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool _getDatabaseIdAtRuntime;

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private string _databaseData;
		
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private DataBaseTypeEnum _databaseType;
		
		// Holds the agent's display name as chosen from AllAgentNames, not its id; AgentId maps
		// the name to an id.
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private string _agent;

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool _getAgentIdAtRuntime;

	    // Filled lazily by AgentList and kept for the life of this step instance, so agents added
	    // later are not seen until a new instance is made.
	    private List<Tuple<string, string>> _agentList;

	    /// <summary>
		/// Determines whether to use or get later
		/// </summary>
		[TorveNor.Design.Properties.BooleanPropertyHidden("UseNotExternalDatabase")]
		[TorveNor.Design.Properties.PropertyClassification(new string[]{ "Connection Settings" }, "Get Database Id At Runtime", 3)]
		public bool GetDatabaseIdAtRuntime
		{ 
			get{ return this._getDatabaseIdAtRuntime;}
			set
			{ 
				this._getDatabaseIdAtRuntime = value;
				OnPropertyChanged("GetDatabaseIdAtRuntime");
				OnPropertyChanged("IsAgentListHidden");
				OnPropertyChanged("IsDatabaseListHidden");
				OnPropertyChanged("InputData");
			}
		}

		// Stores the id of the picked external database record; GetExternalDatabaseData passes it
		// to FetchData unless the id is supplied at run time.
		[TorveNor.Design.Properties.BooleanPropertyHidden("IsDatabaseListHidden")]
		[TorveNor.Design.Properties.Attributes.FolderPickerEditor(
            "TorveNor.ServiceLayer.Services.DatabaseIntegration.DatabaseData",
            "DATABASES FOLDER", 
            "External Database",
            TorveNor.Design.Properties.Attributes.PickerFolderVisibility.Visible)]
		[TorveNor.Design.Properties.PropertyClassification(2, "External Database", new string[]{ "Connection Settings" })]
		public string DatabaseData
		{
			get{ return this._databaseData; }
			set
			{
				this._databaseData = value;
				OnPropertyChanged("DatabaseData");
			}
		}

		/// <summary>
		/// Is False when External Database is selected
		/// </summary>
		[TorveNor.Design.Properties.PropertyHidden]
		public bool UseNotExternalDatabase
		{
			// True for the current and custom options, which means only UseExternalDatabase makes
			// this false.
			get{ return this.ConnOption == ConnectionOption.UseCurrentConnection ||
					this.ConnOption == ConnectionOption.UseCustomConnection; }
		}
		/// <summary>
		/// True when not picking a fixed external database
		/// </summary>
		[TorveNor.Design.Properties.PropertyHidden]
		public bool IsDatabaseListHidden
		{
			// The picker is shown only for UseExternalDatabase with a fixed id; choosing to get
			// the id at run time hides it as well.
			get{ return this.ConnOption == ConnectionOption.UseCurrentConnection ||
				this.ConnOption == ConnectionOption.UseCustomConnection || this.GetDatabaseIdAtRuntime; }
		}

		private DatabaseData GetExternalDatabaseData(StepStartData data)
		{
			// With runtime lookup the id comes from the DatabaseId input, cast with "as", so a
			// non-string value becomes null. Each connection helper below calls this separately,
			// so one Run can fetch the record more than once.
			String databaseId = this.GetDatabaseIdAtRuntime ? data.Data[DATABASEID_VAR_NAME] as String : this.DatabaseData;
			return DatabaseDataService.Instance.FetchData(UserContextHolder.GetCurrent(), databaseId);
		}

		[TorveNor.Design.Properties.BooleanPropertyHidden("UseNotCustomDatabase")]
		[TorveNor.Design.Properties.PropertyClassification(3, "Database Provider", new string[]{ "Connection Settings" })]
		public DataBaseTypeEnum DatabaseType
		{
			get { return this._databaseType; }
			set { this._databaseType = value; }
		}

		// The dropdown entries come from AllAgentNames, so the stored value is a folder entity
		// name.
		[TorveNor.Design.Properties.BooleanPropertyHidden("IsAgentListHidden")]
		[TorveNor.Design.Properties.PropertyClassification(new string[] { "Connection Settings" }, 2)]
        [TorveNor.Design.Properties.SelectStringEditor("AllAgentNames", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string Agent
		{
			get { return this._agent; }
			set { this._agent = value; }
		}

		/// <summary>
		/// Determines whether to use or get later
		/// </summary>
		[TorveNor.Design.Properties.BooleanPropertyHidden("UseNotCustomDatabase")]
		[TorveNor.Design.Properties.PropertyClassification(new string[]{ "Connection Settings" }, "Get Agent Id At Runtime", 2)]
		public bool GetAgentIdAtRuntime
		{ 
			get{ return this._getAgentIdAtRuntime;}
			set
			{ 
				// Also raises InputData, because a runtime agent adds an AgentId input for custom
				// connections.
				this._getAgentIdAtRuntime = value;
				OnPropertyChanged("GetAgentIdAtRuntime");
                OnPropertyChanged("IsAgentListHidden");
                OnPropertyChanged("InputData");
            }
		}


        [TorveNor.Design.Properties.PropertyHidden(true)]
        public String[] AllAgentNames
        {
            get
            {
                // Names only; the matching folder ids stay in AgentList and are looked up through
                // AgentId.
                return this.AgentList.Select(t => t.Item1).ToArray();
            }
        }

		/// <summary>
		/// Is False when Custom Connection is selected
		/// </summary>
		[TorveNor.Design.Properties.PropertyHidden]
		public bool UseNotCustomDatabase
		{
			// False only for UseCustomConnection; the agent and provider settings are tied to this
			// flag.
			get{ return this.ConnOption == ConnectionOption.UseCurrentConnection ||
				this.ConnOption == ConnectionOption.UseExternalDatabase; }
		}
		/// <summary>
		/// True when no fixed agent is picked from the list
		/// </summary>
		[TorveNor.Design.Properties.PropertyHidden]
		public bool IsAgentListHidden
		{
			// The list is needed only for a custom connection with a fixed agent and no
			// transaction data; any other combination hides it.
			get{ return this.ConnOption == ConnectionOption.UseCurrentConnection ||
					this.ConnOption == ConnectionOption.UseExternalDatabase ||
                    this.GetAgentIdAtRuntime
                    || this.UseTransactionData;}
		}

		private string AgentId
		{
			get
			{
                // Matches by exact, case-sensitive name and takes the first hit, so with duplicate
                // names the first folder wins. Returns null when no agent is picked or the name is
                // not in the list.
                Tuple<string, string> item = AgentList.FirstOrDefault(t => string.Equals(t.Item1, this.Agent));
                if(item == null)
                    return null;
                return item.Item2;
			}
		}

	    internal List<Tuple<string, string>> AgentList
	    {
	        get
	        {
                // Built once from the subfolders of the "Agents" folder under the system folder,
                // as (entity name, folder id) pairs. If that folder is missing, or the subfolder
                // call returns null, an empty list is cached.
                if (_agentList == null)
	            {
	                _agentList = new List<Tuple<string, string>>();
	                String systemFolderID = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.System);
	                TorveNor.ServiceLayer.Services.Folder.Folder agentsFolder = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), systemFolderID, "Agents");
                    if (agentsFolder != null)
                        _agentList.AddRange((FolderService.Instance.GetSubFoldersForTree(UserContextHolder.GetCurrent(), agentsFolder.FolderID) ?? new FolderForTree[0]).Select(f => new Tuple<string, string>(f.Folder.EntityName, f.Folder.FolderID)));
                }
                return _agentList;
            }
	    }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool _returnData;
		[TorveNor.Design.Properties.PropertyClassification(0, "Return Data", new string[]{	"Output Settings" })]
		public bool ReturnData
		{
			get { return _returnData; }
			set { 
				// Raises OutcomeScenarios because the Done outcome only carries an output variable
				// when this is true.
				_returnData = value;
				OnPropertyChanged("ReturnData");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private RawSqlStepReturnOption rawSqlStepReturnOption;

		[TorveNor.Design.Properties.PropertyHiddenByValue("ReturnData", false, true)]
		[TorveNor.Design.Properties.PropertyClassification(1, "Return Data Option", new string[] { "Output Settings" })]
		public RawSqlStepReturnOption RawSqlStepReturnOption
		{
			get { return rawSqlStepReturnOption; }
			set
			{
				rawSqlStepReturnOption = value;
                // Leaving the list option clears the converter flow and output type, so stale
                // values do not feed InputData, validation or the row conversion in Run.
                if(rawSqlStepReturnOption != RawSqlStepReturnOption.ReturnListData)
                {
                    ConverterFlowId = null;
                    DynamicType = null;
                }
                OnPropertyChanged("RawSqlStepReturnOption");
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("InputData");
            }
		}

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private DecisionsType _dynamicType;
        [TorveNor.Design.Properties.PropertyHiddenByValue("ReturnData", false, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("RawSqlStepReturnOption", RawSqlStepReturnOption.ReturnListData, false)]
        [TorveNor.Design.Properties.PropertyClassification(2, "Output Type", new string[] { "Output Settings" })]
        public DecisionsType DynamicType
        {
            get { return _dynamicType; }
            set
            {
                // The output type becomes the element type of the list output and is the type each
                // row is converted to in Run.
                _dynamicType = value;
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("DynamicType");
                OnPropertyChanged("ConverterFlowId");
            }
        }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private string _converterFlowId;

        [TorveNor.Design.Properties.PropertyHiddenByValue("ReturnData", false, true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("RawSqlStepReturnOption", RawSqlStepReturnOption.ReturnListData, false)]
        [TorveNor.Design.Properties.PropertyClassification(3, "Converter Flow", new string[] { "Output Settings" })]
        [TorveNor.Design.Flow.CoreSteps.ConverterFlowIdPicker]
        public string ConverterFlowId
        {
            get { return _converterFlowId; }
            set
            {
                // Notifications are raised only on a real change. The setter also raises
                // ConverterFlow because that property is cached by id.
                if (_converterFlowId != value)
                {
                    _converterFlowId = value;
                    OnPropertyChanged("ConverterFlowId");
                    OnPropertyChanged("ConverterFlow");
                    OnPropertyChanged("InputData");
                }
            }
        }
        private Flow converterFlow;

        [TorveNor.Design.Properties.PropertyHidden]
        private Flow ConverterFlow
        {
            get
            {
                // Caches the loaded flow and reloads it only when the id differs from the cached
                // flow's Id; a null id clears the cache.
                if (this.ConverterFlowId == null)
                    this.converterFlow = null;
                else if (this.converterFlow == null || converterFlow.Id != ConverterFlowId)
                    this.converterFlow = FlowEngine.GetFlow(this.ConverterFlowId);
                return this.converterFlow;
            }
        }

        // Defaults to "Result". A blank name removes the output from the Done outcome but Run
        // still writes to it.
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private string outputVariableName = "Result";
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        [TorveNor.Design.Properties.PropertyHiddenByValue("ReturnData", false, true)]
        [TorveNor.Design.Properties.PropertyClassification(4, "Output Variable Name", new string[]{ "Output Settings" })]
		public string OutputVariableName
		{
			get { return this.outputVariableName; }
			set
			{
				this.outputVariableName = value;
				OnPropertyChanged("OutputVariableName");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		// Used only by the CSV option, where it is passed with OutputHeaderRow to GetCSVFileData.
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private TorveNor.Design.Flow.CoreSteps.CSV.CSVSeparator separatorData;
		[TorveNor.Design.Properties.PropertyHiddenByValue("RawSqlStepReturnOption", RawSqlStepReturnOption.ReturnFileData, false)]
		[TorveNor.Design.Properties.PropertyClassification(new string[]{ "CSV Settings" }, "CSV Delimiter", 0)]
		public TorveNor.Design.Flow.CoreSteps.CSV.CSVSeparator Delimiter
		{
			get { return this.separatorData; }
			set
			{
				this.separatorData = value;
				OnPropertyChanged("Delimiter");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private Boolean outputHeaderRow = true;
		[TorveNor.Design.Properties.PropertyHiddenByValue("RawSqlStepReturnOption", RawSqlStepReturnOption.ReturnFileData, false)]
		[TorveNor.Design.Properties.PropertyClassification(new[] { "CSV Settings" }, "Output Header Row", 1)]
		public Boolean OutputHeaderRow
		{
			get { return this.outputHeaderRow; }
			set
			{
				this.outputHeaderRow = value;
				OnPropertyChanged("OutputHeaderRow");
			}
		}

        public Design.Flow.Mapping.DataDescription[] InputData
        {
            get
            {
                // SQL Command is always required; the other inputs depend on the settings. For
                // example, a custom connection with a runtime agent and no other options gives SQL
                // Command, Connection String and AgentId.
                List<Design.Flow.Mapping.DataDescription> result = new List<Design.Flow.Mapping.DataDescription>
                {
                    new Design.Flow.Mapping.DataDescription(typeof (string), SQL_COMMAND)
                };
                // The AgentId input is only offered for a custom connection. For an external
                // database, the agent comes from the stored record.
                if (this.ConnOption == ConnectionOption.UseCustomConnection)
                {
                    result.Add(new Design.Flow.Mapping.DataDescription(typeof (string), CONNECTION_STRING));
                    if (GetAgentIdAtRuntime)
                        result.Add(new Design.Flow.Mapping.DataDescription(typeof(string), AGENTID_VAR_NAME));
                }
                if (this.ConnOption == ConnectionOption.UseExternalDatabase && GetDatabaseIdAtRuntime)
                    result.Add(new Design.Flow.Mapping.DataDescription(typeof (string), DATABASEID_VAR_NAME));

                // Converter inputs other than the DynamicDataRow one are exposed on this step so
                // the flow can map them; the row parameter is supplied per row in Run.
                if (this.ReturnData && this.RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnListData && this.ConverterFlow != null)
                    result.AddRange(ConverterFlow.InputData.Where(d => d.Type.GetNativeType() != typeof(DynamicDataRow)));

                // The transaction object is the only input added regardless of the connection
                // option.
                if (this.UseTransactionData)
                    result.Add(new Design.Flow.Mapping.DataDescription(typeof(TransactionData), TRANSACTION_DATA));

                return result.ToArray();
            }
        }

        public override Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
                List<Design.Flow.Mapping.DataDescription> outcomeDataDescriptions = new List<Design.Flow.Mapping.DataDescription>();
                // Output data exists only when ReturnData is on and the variable name is not
                // blank. The list option also needs an output type, or Done carries no data.
                if (this.ReturnData && !String.IsNullOrWhiteSpace(this.OutputVariableName))
                {
                    if (this.RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnFileData ||
                        this.RawSqlStepReturnOption == RawSqlStepReturnOption.Excel)
                    {
                        outcomeDataDescriptions.Add(new Design.Flow.Mapping.DataDescription(typeof(TorveNor.Data.DataTypes.FileData), this.OutputVariableName));
                    }
                    else if (RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnListData && DynamicType != null)
                    {
                        // Both list-style options mark the description as a list, typed either by
                        // the chosen output type or by DynamicDataRow.
                        var dataDescription = new Design.Flow.Mapping.DataDescription(DynamicType, this.OutputVariableName);
                        dataDescription.IsList = true;
                        outcomeDataDescriptions.Add(dataDescription);
                    }
                    else if (this.RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnDynamicData)
                    {
                        Design.Flow.Mapping.DataDescription dataDescription = new Design.Flow.Mapping.DataDescription(typeof(DynamicDataRow), this.OutputVariableName);
                        dataDescription.IsList = true;
                        outcomeDataDescriptions.Add(dataDescription);
                    }
                }

                List<TorveNor.Design.Flow.Mapping.OutcomeScenarioData> result = new List<Design.Flow.Mapping.OutcomeScenarioData>();
                // Done is always present, with or without data, so a flow can continue even when
                // nothing is returned.
                if (outcomeDataDescriptions.Count > 0)
                {
                    result.Add(new Design.Flow.Mapping.OutcomeScenarioData(OUTCOME_PATH, outcomeDataDescriptions.ToArray() ));
                }
                else
                {
                    result.Add(new Design.Flow.Mapping.OutcomeScenarioData(OUTCOME_PATH));
                }
                // Failed always carries the ErrorMessage string that the catch block in Run fills.
                result.Add(new Design.Flow.Mapping.OutcomeScenarioData(ERROR_PATH, new Design.Flow.Mapping.DataDescription[] { new Design.Flow.Mapping.DataDescription(typeof(string), ERROR_MESSAGE_VAR_NAME) }));

                return result.ToArray();
			}
		}

		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// A fixed external database must be picked; the runtime-id case cannot be checked
			// until the step runs.
			if(ConnOption == ConnectionOption.UseExternalDatabase && !GetDatabaseIdAtRuntime)
			{
				if(String.IsNullOrEmpty(this.DatabaseData))
					issues.Add(new ValidationIssue(
						this,
						"The database is not specified",
						"The environment must be defined",
						BreakLevel.Fatal,
						"DatabaseData"));
			}

			// Only checks a picked agent: an empty AgentId, including a name no longer in the
			// list, gives no issue here.
			if(ConnOption == ConnectionOption.UseCustomConnection && !GetAgentIdAtRuntime)
			{
				// The agent must exist and belong to a folder whose behavior type is
				// AgentFolderBehavior; each failure adds a separate issue carrying the id.
				if(!String.IsNullOrEmpty(this.AgentId))
				{
					var agent = AgentService.Instance.GetByID(UserContextHolder.GetCurrent(), this.AgentId);
					if(agent == null)
					{
						issues.Add(new ValidationIssue(
							this,
							String.Format("Agent is not found by Id:{0}", this.AgentId)));
					}
					else if(agent.FolderBehaviorType != typeof(AgentFolderBehavior).FullName)
					{
						issues.Add(new ValidationIssue(
							this,
							String.Format("Agent is not defined by Id:{0}", this.AgentId)));
					}
				}
            }


            // Converter flow error
            if (this.Flow != null && !String.IsNullOrEmpty(this.Flow.BehaviorType) && this.Flow.GetFlowBehavior() is ConverterFlowBehavior)
            {
                // This is a warning, not fatal, so the flow can still be saved and run.
                issues.Add(
                    new ValidationIssue("Database connections are not recommended for use in converter flows", "Converter flows are meant to run extremely quickly.  Using connections to external systems is not recommended in converter flows.",
                        BreakLevel.Warning));
            }

            // A missing output type is reported first; the else branch that follows can therefore
            // rely on DynamicType being non-null.
            if (this.ReturnData && this.RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnListData && DynamicType == null)
            {
                issues.Add(new ValidationIssue(this, "Property Output Type must be supplied", "", BreakLevel.Fatal, "DynamicType"));
            }

            else if (this.ReturnData && this.RawSqlStepReturnOption == RawSqlStepReturnOption.ReturnListData && this.ConverterFlowId != null)
            {
                // Loading through ConverterFlow returns null when no flow has that id.
                if (this.ConverterFlow == null)
                {
                    issues.Add(new ValidationIssue(this, "The Converter Flow does not exist", "", BreakLevel.Fatal, "ConverterFlowId"));
                }
                else
                {
                    // The converter must take exactly one DynamicDataRow input, the slot that
                    // receives each row; zero or two such inputs are both fatal.
                    if (this.ConverterFlow.InputData.Count(d => d.Type.GetNativeType() == typeof(DynamicDataRow)) != 1)
                    {
                        issues.Add(new ValidationIssue(this, "The Converter Flow must have one input parameter of DynamicDataRow type", "", BreakLevel.Fatal, "ConverterFlowId"));
                    }
                    // Only the first outcome scenario of the converter is checked, and exactly one
                    // of its outputs must have the chosen output type.
                    if (this.ConverterFlow.OutcomeScenarios[0].OutputData.Count(d => d.Type.GetNativeType() == this.DynamicType.GetNativeType()) != 1)
                    {
                        issues.Add(new ValidationIssue(this, String.Format("The Converter Flow must have output parameter of {0} type", this.DynamicType.Name), "", BreakLevel.Fatal, "ConverterFlowId"));
                    }
                }
            }


            return issues.ToArray();
		}

		public void AddedToFlow()
		{
			// Gives the step its default "Raw SQL Step" name only when it is attached to both a
			// flow and a flow step.
			if(this.Flow != null)
			{
				if(this.FlowStep != null)
				{
					TorveNor.Design.Flow.Service.FlowEditService.SetDefaultStepName(this.Flow, FlowStep, "Raw SQL Step");
				}
			}
		}

		public void RemovedFromFlow()
		{
		}


		private DataBaseTypeEnum GetDataBaseType(StepStartData data)
		{
			// Each connection option maps to a provider: the system settings, the stored external
			// record, or the DatabaseType property. Any other value throws, which Run reports on
			// the Failed path.
			switch(this.ConnOption)
			{
				case ConnectionOption.UseCurrentConnection:
					var settings = Settings.GetSettings();
					return settings.DataBaseType;
				case ConnectionOption.UseExternalDatabase:
					DatabaseData databaseData = this.GetExternalDatabaseData(data);
					return databaseData.DBType;
				case ConnectionOption.UseCustomConnection:
					return this.DatabaseType;
				default:
					throw new LoggedException("Connection Option is not choosen");
			}
		}

		private string GetConnectionString(StepStartData data)
		{
			switch(this.ConnOption)
			{
				case ConnectionOption.UseCurrentConnection:
					// The current connection uses the application's own connection string; a
					// custom connection reads the Connection String input.
					return TorveNor.Data.ORMapper.DynamicORM.ConnectionStringHolder.GetCurrentConnectionString();
				case ConnectionOption.UseExternalDatabase:
					DatabaseData databaseData = this.GetExternalDatabaseData(data);
					return databaseData.ConnectionString;
				case ConnectionOption.UseCustomConnection:
					return data.Data[CONNECTION_STRING] as String;
				default:
					throw new LoggedException("Connection Option is not choosen");
			}
		}

		private string GetAgentId(StepStartData data)
		{
			// Unlike the two helpers above, an unknown option returns null here instead of
			// throwing. The current connection uses no agent.
			switch(this.ConnOption)
			{
				case ConnectionOption.UseCurrentConnection:
					return null;
				case ConnectionOption.UseExternalDatabase:
					DatabaseData databaseData = this.GetExternalDatabaseData(data);
					return databaseData.AgentId;
				case ConnectionOption.UseCustomConnection:
					// With a runtime agent the id comes from the AgentId input; otherwise the
					// picked name is mapped to an id through AgentList.
					if (this.GetAgentIdAtRuntime)
                        return data.Data[AGENTID_VAR_NAME] as String;
                    return AgentId;
                default:
					return null;
			}
		}

        internal ITransactionData GetTransactionData(StepStartData data)
        {
            // A direct cast, so a value of another type throws inside Run and ends on the Failed
            // path.
            return (ITransactionData)data.Data[TRANSACTION_DATA];
        }

        public ResultData Run(Design.Flow.StepStartData data)
		{
            try
			{
                ITransactionData transactionData = null;
                // The transaction is fetched and checked before anything runs, so a missing
                // transaction fails the step before any SQL is sent.
                if(this.UseTransactionData)
                {
                    transactionData = GetTransactionData(data);
                    if (transactionData == null)
                        throw new LoggedException("Transaction Data is not defined.");
                }

                // The SQL Command input is cast directly to string; a null value still reaches the
                // command constructor.
                var sqlCommand = new TorveNor.Data.ORMapper.SqlStatementCommand((String)data.Data[SQL_COMMAND]);
                if(this.SpecifyQueryTimeout)
                {
                    if(QueryTimeout != null)
                        sqlCommand.CommandTimeout = this.QueryTimeout;
                }

				// Without ReturnData the statement runs as a non-query and only the bare Done
				// outcome is returned.
				if(!this.ReturnData)
				{
                    if(this.UseTransactionData)
                    {
                        // The same command object is cast to the statement type that the
                        // transaction's database server expects.
                        transactionData.GetDatabaseServer().RunUpdateQuery((TorveNor.Data.ORMapper.NoReturnSqlStatement)sqlCommand);
                    }
                    else
                    {
					    // Outside a transaction, the provider, connection string and agent are all
					    // worked out from the connection option at this point.
					    DefinitionServices.QueryDefinitionService.DirectInstance.RunNoReturnSqlStatementSync(
						    UserContextHolder.GetCurrent(),
						    this.GetDataBaseType(data),
						    this.GetConnectionString(data),
						    sqlCommand,
						    this.GetAgentId(data),
						    null);
                    }
                    return new ResultData(OUTCOME_PATH);
				}
				else
				{
					TorveNor.Data.DataTypes.QueryPreview queryPreview;
					if(this.UseTransactionData)
					{
						// The transaction's raw result set is converted to the same QueryPreview
						// shape the query service returns, so the conversions below work for both
						// paths.
						queryPreview = TorveNor.Data.ORMapper.DatabaseDrivers.DatabaseDriversHelper.ConvertToQueryPreview(transactionData.GetDatabaseServer().RunQuery((TorveNor.Data.ORMapper.ReturnSetSQLStatement)sqlCommand));
					}
					else
					{
						queryPreview = DefinitionServices.QueryDefinitionService.DirectInstance.RunReturnSetSQLStatementSync(
							UserContextHolder.GetCurrent(),
							this.GetDataBaseType(data),
							this.GetConnectionString(data),
							sqlCommand,
							this.GetAgentId(data),
							null);
					}

					ResultData resultData = new ResultData(OUTCOME_PATH);
					// The output key is set to null first, so a null preview still returns Done
					// with the variable present.
					resultData[this.OutputVariableName] = null;
					if(queryPreview == null)
						return resultData;

                    // Runs only when an output type is set, which the return-option setter allows
                    // only for list data. Null rows are replaced by an empty array.
                    if (this.DynamicType != null)
                        ReturnStepHelper.UpdateRowDataPair(queryPreview.Rows ?? new TorveNor.Data.DataTypes.RowInfo[0], this.DynamicType.GetNativeType());

					// An option not listed here leaves the output null but still returns Done.
					switch(this.RawSqlStepReturnOption)
					{
						case RawSqlStepReturnOption.ReturnListData:

                            // With no converter flow, rows are mapped straight to the output type
                            // and packed into a typed array. Otherwise each row goes through the
                            // converter flow, which is given the step's start data.
                            if (String.IsNullOrEmpty(this.ConverterFlowId))
                                resultData[this.OutputVariableName] = ReturnStepHelper.GetDynamicList(data, queryPreview, this.DynamicType).ToArray(TorveNor.Utilities.Data.DataUtilities.GetNativeType(this.DynamicType));
                            else
                                resultData[this.OutputVariableName] = ReturnStepHelper.GetConverteredRows(data, queryPreview, this.ConverterFlow).ToArray();
							break;
						case RawSqlStepReturnOption.ReturnFileData:
							// The CSV option returns one file built from every row, honoring the
							// header-row and delimiter settings.
							resultData[this.OutputVariableName] = ReturnStepHelper.GetCSVFileData(queryPreview, this.OutputHeaderRow, this.Delimiter);
							break;
						case RawSqlStepReturnOption.ReturnDynamicData:
							resultData[this.OutputVariableName] = ReturnStepHelper.GetDynamicDataRows(queryPreview).ToArray();
							break;
                        case RawSqlStepReturnOption.Excel:
                            resultData[this.OutputVariableName] = ReturnStepHelper.GetExcelFileData(queryPreview);
                            break;
                    }
					return resultData;
				}
			}
			catch(Exception ex)
			{
				// Any exception, including the LoggedExceptions thrown above, is turned into the
				// Failed outcome with only its message kept.
				Dictionary<String, object> resultDictionary = new Dictionary<String, object>();
				resultDictionary[RawSqlStep.ERROR_MESSAGE_VAR_NAME] = ex.Message;
				return new ResultData(RawSqlStep.ERROR_PATH, resultDictionary);
			}
		}

		public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
		{
			// Maps the stored "returnDataOption" value onto RawSqlStepReturnOption by enum member
			// name. Names with no match leave retOption at its default value.
			if(stream.ContainsValue("returnDataOption"))
			{
				var returnDataOption = stream.GetValue<TorveNor.Design.Flow.CoreSteps.ReturnOption>("returnDataOption");
				RawSqlStepReturnOption retOption;
				Enum.TryParse<RawSqlStepReturnOption>(returnDataOption.ToString(), out retOption);
				// Assigns the field directly, so the setter's clearing of ConverterFlowId and
				// DynamicType and its change events are skipped.
				rawSqlStepReturnOption = retOption;
			}
		}

		public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
		{
		}

		protected static Log log = new Log(typeof(RawSqlStep));
	}
}

/*
 * Edits a stored-procedure definition for one database folder: it lists the database's procedures,
 * reads the chosen procedure's parameters, validates the choice and saves the result through
 * DatabaseStoredProcedureDefinitionService. Database data comes from the connection context when
 * one is set and found, otherwise from DatabaseId. The procedure list loads lazily, or on Init and
 * ReloadConnectionInfo. Setting ProcedureName reloads AllParameters and the input-only Parameters.
 * GetProcedureDefinition merges the edited inputs with the remaining parameters, and Store adds
 * the result, or updates it when Init(connectionContextId, objectId) opened an existing
 * definition.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    using System.Linq;
    using System.Collections.Generic;
    using TorveNor.Data.DataTypes;
    using TorveNor.Data.ORMapper;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.ServiceLayer.Services.DatabaseIntegration.ConnectionContext;
    using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
    using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

    /// <summary>
    /// A configuration editor for adding a StoredProcedure definition to a database in the TorveNor.
    /// It is also the context DatabaseContextFactory gives out for procedures.
    /// </summary>
    [CategoryClassification(0, "Procedure Definition")]
    [CategoryClassification(1, "Input Parameters")]
    [ValidationRules]
    public class AddProcedure : IDatabaseDefinitionContext, IValidationSource
    {
        /// <summary>
        /// The procedures of the database, keyed "Schema.Proc", or just the procedure name when
        /// there is no schema; only StoredProcName and SchemaName are set on the values.
        /// </summary>
        protected Dictionary<string, DatabaseStoredProcedureDefinition> procedureList;

        /// <summary>
        /// Only used when set and the context exists; otherwise GetDatabaseData falls back to
        /// DatabaseId.
        /// </summary>
        private string connectionContextId;
        /// <summary>
        /// Backing field of ProcedureName; Init writes it directly so the stored parameter defaults
        /// are not replaced by a database read.
        /// </summary>
        private string procedureName;
        /// <summary>
        /// Empty for a new definition. Init sets it when opening a stored one; Store then edits
        /// instead of adding, and the name check ignores this definition.
        /// </summary>
        private string editedProcedureId;

        /// <summary>
        /// Initialize a new instance of the <see cref="AddProcedure"/>.
        /// </summary>
        /// <param name="databaseId">The databaseId (folder of the connection) the procedure is added to.</param>
        public AddProcedure(string databaseId)
        {
            this.DatabaseId = databaseId;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="AddProcedure"/>.
        /// </summary>
        /// <remarks>Serialization constructor.</remarks>
        public AddProcedure()
        {
        }

        [PropertyHidden]
        public string DatabaseId { get; set; }

        [PropertyHidden]
        public string FolderId
        {
            // FolderId and DatabaseId are one value under two names.
            get { return this.DatabaseId; }
            set { this.DatabaseId = value; }
        }

        [PropertyClassification(0, "Definition Name", "Procedure Definition")]
        [RequiredProperty("Definition Name is required")]
        public string NameDefinition { get; set; }

        [PropertyHidden]
        public string[] ProcedureNames
        {
            get
            {
                // The first read queries the database.
                if (this.procedureList == null)
                    this.InitProcedureList();
                // The keys come back sorted, as "Schema.Proc" or plain names.
                return this.procedureList.Keys.OrderBy(k => k).ToArray();
            }
        }

        /// <summary>
        /// Choosing another procedure reads its parameters from the database.
        /// </summary>
        [PropertyClassification(1, "Stored Procedure", "Procedure Definition")]
        [SelectStringEditor(nameof(ProcedureNames), SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Stored Procedure is required")]
        public string ProcedureName
        {
            get { return this.procedureName; }
            set
            {
                // Setting the same name again returns early, so parameter defaults the user
                // already edited are not overwritten.
                if (this.procedureName == value)
                    return;
                this.procedureName = value;
                this.LoadParameters();
            }
        }

        [PropertyClassification(2, "Returns Data", "Procedure Definition")]
        public bool ReturnsData { get; set; }

        /// <summary>
        /// Every parameter of the procedure, Output and ReturnValue ones included.
        /// </summary>
        [PropertyHidden]
        public ProcedureParameterDefinition[] AllParameters { get; set; }

        /// <summary>
        /// The Input and InputOutput parameters, whose defaults can be edited.
        /// </summary>
        [PropertyClassification(0, "Parameters", "Input Parameters")]
        public ProcedureParameterDefinition[] Parameters { get; set; }

        private DatabaseData GetDatabaseData()
        {
            // An empty id or an unknown context both fall through to the DatabaseId lookup below.
            if (!string.IsNullOrEmpty(this.connectionContextId))
            {
                IDatabaseDataContext connection = DatabaseIntegrationService.GetDatabaseContextById(this.connectionContextId);
                if (connection != null)
                    return connection.GetDatabaseData();
            }
            return DatabaseDataService.Instance.GetDataBaseData(new SystemUserContext(), this.DatabaseId);
        }

        /// <summary>
        /// Loads the procedures of the database into procedureList.
        /// </summary>
        protected void InitProcedureList()
        {
            // A new dictionary replaces the old one, so the list is never null afterwards; it
            // stays empty when no database data is found.
            this.procedureList = new Dictionary<string, DatabaseStoredProcedureDefinition>();
            DatabaseData database = this.GetDatabaseData();
            if (database == null)
                return;

            foreach (DBProcedureInfo info in DatabaseDriversHelper.GetAllProcedureInfo(database.DBType, database.ConnectionString, this.DatabaseId))
            {
                // For example, schema "dbo" and procedure "GetOrders" give "dbo.GetOrders", and no
                // schema gives "GetOrders"; a repeated key keeps the last entry.
                string key = string.IsNullOrEmpty(info.SchemaName) ? info.ProcedureName : string.Format("{0}.{1}", info.SchemaName, info.ProcedureName);
                this.procedureList[key] = new DatabaseStoredProcedureDefinition { StoredProcName = info.ProcedureName, SchemaName = info.SchemaName };
            }
        }

        private void LoadParameters()
        {
            if (this.procedureList == null)
                this.InitProcedureList();

            DatabaseStoredProcedureDefinition selected;
            // A null or unknown name clears both parameter arrays rather than keeping the previous
            // procedure's.
            if (this.procedureName == null || !this.procedureList.TryGetValue(this.procedureName, out selected))
            {
                this.AllParameters = new ProcedureParameterDefinition[0];
                this.Parameters = new ProcedureParameterDefinition[0];
                return;
            }

            DatabaseData database = this.GetDatabaseData();
            // The full info is matched on procedure name and schema from the selected entry, not
            // on the dictionary key.
            DBFullProcedureInfo info = DatabaseDriversHelper.GetAllFullProcedureInfo(database.DBType, database.ConnectionString, this.DatabaseId)
                .FirstOrDefault(p => p.ProcedureName == selected.StoredProcName && p.SchemaName == selected.SchemaName);

            // For example, parameters @Id (Input), @Total (Output) and a ReturnValue give three
            // AllParameters and one Parameters entry, @Id.
            this.AllParameters = info == null || info.Parameters == null
                ? new ProcedureParameterDefinition[0]
                : info.Parameters.Select(p => new ProcedureParameterDefinition(p.Name, p.DBType, p.Type, p.Direction)).ToArray();
            this.Parameters = this.AllParameters.Where(k => k.Direction == System.Data.ParameterDirection.Input || k.Direction == System.Data.ParameterDirection.InputOutput).ToArray();
        }

        /// <summary>
        /// <see cref="IValidationSource.GetValidationIssues"/>
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            // The uniqueness check runs only when both a name and a database are set;
            // editedProcedureId is passed so an edited definition does not clash with itself.
            if (!string.IsNullOrEmpty(this.NameDefinition) && !string.IsNullOrEmpty(this.DatabaseId) && DatabaseStoredProcedureDefinitionService.Instance.ExistsProcedure(new SystemUserContext(), this.DatabaseId, this.NameDefinition, this.editedProcedureId))
                result.Add(new ValidationIssue(this, "Procedure Definition with the same name already exist", "Procedure Definition with the same name already exist", BreakLevel.Fatal, "NameDefinition"));

            // This is checked only once the list is loaded; a name missing from it, for example
            // after ReloadConnectionInfo, is fatal.
            if (this.ProcedureName != null && this.procedureList != null && !this.procedureList.ContainsKey(this.ProcedureName))
                result.Add(new ValidationIssue(this, string.Format("The {0} Stored Procedure does not exist in database", this.ProcedureName), "The {0} Stored Procedure does not exist in database", BreakLevel.Fatal, "ProcedureName"));
            return result.ToArray();
        }

        /// <summary>
        /// The new procedure definition; null when no procedure is selected. Output and ReturnValue
        /// parameters are kept beside the edited input ones.
        /// </summary>
        public virtual DatabaseStoredProcedureDefinition GetProcedureDefinition()
        {
            if (this.ProcedureName == null)
                return null;

            // Null Parameters counts as no inputs.
            ProcedureParameterDefinition[] inputs = this.Parameters ?? new ProcedureParameterDefinition[0];
            // ProcedureName must be a key of a loaded procedureList, or the indexers below throw;
            // the validation above reports that case as fatal.
            return new DatabaseStoredProcedureDefinition
            {
                EntityName = this.NameDefinition,
                StoredProcName = this.procedureList[this.ProcedureName].StoredProcName,
                SchemaName = this.procedureList[this.ProcedureName].SchemaName,
                ReturnsData = this.ReturnsData,
                Keys = (this.AllParameters ?? new ProcedureParameterDefinition[0])
                    .Where(k => !inputs.Any(i => i.Name == k.Name))
                    .Concat(inputs)
                    .ToArray()
            };
        }

        #region IDatabaseDefinitionContext

        /// <summary>
        /// Connection-context-only overload, used for a new definition; DatabaseId comes from the
        /// constructor or FolderId.
        /// </summary>
        public void Init(string connectionContextId)
        {
            this.connectionContextId = connectionContextId;
        }

        /// <summary>
        /// Opens the stored definition objectId for editing.
        /// </summary>
        public void Init(string connectionContextId, string objectId)
        {
            this.connectionContextId = connectionContextId;
            // A missing definition stops the edit with a LoggedException.
            DatabaseStoredProcedureDefinition procedure = new ORM<DatabaseStoredProcedureDefinition>().Fetch(objectId, false, false);
            if (procedure == null)
                throw new LoggedException("could not find procedure definition with id " + objectId);

            this.editedProcedureId = procedure.DefinitionId;
            // DatabaseId is taken from the stored definition before the list loads, so the list is
            // read from that definition's database.
            this.DatabaseId = procedure.EntityFolderID;
            this.InitProcedureList();
            // Builds the key the same way as InitProcedureList, so the stored procedure matches
            // its procedureList entry.
            this.procedureName = string.IsNullOrEmpty(procedure.SchemaName) ? procedure.StoredProcName : string.Format("{0}.{1}", procedure.SchemaName, procedure.StoredProcName);
            this.ReturnsData = procedure.ReturnsData;
            this.NameDefinition = procedure.EntityName;
            // The parameters come from the stored definition, not the database, which keeps the
            // saved defaults.
            this.AllParameters = procedure.Keys;
            this.Parameters = (from k in procedure.Keys where (k.Direction == System.Data.ParameterDirection.Input || k.Direction == System.Data.ParameterDirection.InputOutput) select k).ToArray();
        }

        public void Store()
        {
            DatabaseStoredProcedureDefinition procedure = this.GetProcedureDefinition();
            if (procedure == null)
                return;

            // With no edited id the definition is new; otherwise it replaces the one opened by
            // Init.
            if (string.IsNullOrEmpty(this.editedProcedureId))
            {
                DatabaseStoredProcedureDefinitionService.Instance.AddProcedure(UserContextHolder.GetCurrent(), this.DatabaseId, procedure);
            }
            else
            {
                // GetProcedureDefinition builds a fresh object without an id, so the edited id is
                // copied onto it here.
                procedure.DefinitionId = this.editedProcedureId;
                DatabaseStoredProcedureDefinitionService.Instance.EditProcedure(UserContextHolder.GetCurrent(), this.DatabaseId, procedure);
            }
        }

        /// <summary>
        /// Reads the procedure list again, e.g. after the connection changed.
        /// </summary>
        public void ReloadConnectionInfo()
        {
            // ProcedureName and the parameters are left as they are; a procedure that no longer
            // exists is then reported by GetValidationIssues.
            this.InitProcedureList();
        }

        #endregion
    }
}

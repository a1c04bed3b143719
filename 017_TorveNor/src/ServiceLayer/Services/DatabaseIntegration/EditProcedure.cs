namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    using System.Linq;
    using System.Collections.Generic;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

    /// <summary>
    /// A configuration editor for modifying the attributes of a StoredProcedure created in the TorveNor.
    /// </summary>
    [CategoryClassification(0, "Procedure Definition")]
    [CategoryClassification(1, "Input Parameters")]
    [ValidationRules]
    public class EditProcedure : AddProcedure
    {
        private string procedureId;
        private DatabaseStoredProcedureDefinition procedure;

        /// <summary>
        /// Initialize a new instance of the <see cref="EditProcedure"/>.
        /// </summary>
        /// <param name="databaseId">The databaseId which contains the procedure definition.</param>
        /// <param name="procedureId">The procedureId of the procedure definition to be modified.</param>
        public EditProcedure(string databaseId, string procedureId)
            : base(databaseId)
        {
            this.procedureId = procedureId;
            this.InitProcedure();
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="EditProcedure"/>.
        /// </summary>
        /// <remarks>Serialization constructor.</remarks>
        public EditProcedure()
        {
        }

        private void InitProcedure()
        {
            // With no id, or an id that fetches nothing, the editor stays empty and procedure
            // remains null.
            if(string.IsNullOrEmpty(this.procedureId))
                return;

            ORM<DatabaseStoredProcedureDefinition> orm = new ORM<DatabaseStoredProcedureDefinition>();
            this.procedure = orm.Fetch(this.procedureId, false, false);
            if (this.procedure == null)
                return;
            // The procedure list is loaded before ProcedureName is set, so the name can be checked
            // against it.
            InitProcedureList();
            // The key is built as "Schema.Proc", or just the procedure name when there is no
            // schema, and must match the keys of procedureList for validation and saving to find
            // it.
            this.ProcedureName = string.IsNullOrEmpty(this.procedure.SchemaName) ? this.procedure.StoredProcName : string.Format("{0}.{1}", this.procedure.SchemaName, this.procedure.StoredProcName);
            this.ReturnsData = this.procedure.ReturnsData;
            this.NameDefinition = this.procedure.EntityName;
            this.AllParameters = this.procedure.Keys;
            // Only Input and InputOutput keys are offered for editing; AllParameters above keeps
            // every key, including Output and ReturnValue ones.
            this.Parameters = (from k in this.procedure.Keys where (k.Direction == System.Data.ParameterDirection.Input || k.Direction == System.Data.ParameterDirection.InputOutput) select k).ToArray();
        }

        /// <summary>
        /// <see cref="PropertyEditor.GetValidationIssues"/>
        /// </summary>
        /// <returns><see cref="PropertyEditor.GetValidationIssues"/></returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            // The current definition's own id is passed so that keeping its existing name is not
            // reported as a duplicate.
            if (!string.IsNullOrEmpty(this.NameDefinition) && this.procedure != null && DefinitionServices.DatabaseStoredProcedureDefinitionService.Instance.ExistsProcedure(new SystemUserContext(), this.DatabaseId, this.NameDefinition, this.procedure.DefinitionId))
                result.Add(new ValidationIssue(this, "Procedure Definition with the same name already exist", "Procedure Definition with the same name already exist", BreakLevel.Fatal, "NameDefinition"));

            // The check is skipped when the procedure list was not loaded, so a missing list never
            // raises this issue.
            if (this.procedure != null && this.ProcedureName != null && this.procedureList != null && !this.procedureList.ContainsKey(this.ProcedureName))
                result.Add(new ValidationIssue(this, string.Format("The {0} Stored Procedure does not exist in database", this.ProcedureName), "The {0} Stored Procedure does not exist in database", BreakLevel.Fatal, "ProcedureName"));
            return result.ToArray();
        }
        /// <summary>
        /// <see cref="AddProcedure.GetProcedureDefinition"/>
        /// </summary>
        /// <returns>The updated procedure definition.</returns>
        public override DatabaseStoredProcedureDefinition GetProcedureDefinition()
        {
            if (this.ProcedureName != null)
            {
                this.procedure.EntityName = this.NameDefinition;
                // Throws if ProcedureName is not a key of procedureList; validation flags that
                // case as fatal, so this relies on validation running first.
                this.procedure.StoredProcName = this.procedureList[this.ProcedureName].StoredProcName;
                this.procedure.SchemaName = this.procedureList[this.ProcedureName].SchemaName;
                this.procedure.ReturnsData = this.ReturnsData;
                // Saving combines the edited Parameters with the Output and ReturnValue keys of
                // AllParameters (those of the newly chosen procedure if ProcedureName changed); a
                // null Parameters contributes no input keys.
                ProcedureParameterDefinition[] editedKeys = this.Parameters != null ? this.Parameters : new ProcedureParameterDefinition[0];
                this.procedure.Keys = editedKeys.Concat(from k in (this.AllParameters ?? new ProcedureParameterDefinition[0]) where (k.Direction != System.Data.ParameterDirection.Input && k.Direction != System.Data.ParameterDirection.InputOutput) select k).ToArray();
                return this.procedure;
            }

            // A null result means no procedure was selected and nothing was changed.
            return null;
        }
    }
}

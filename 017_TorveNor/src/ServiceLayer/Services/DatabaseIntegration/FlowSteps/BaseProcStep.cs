/*
 * Base for flow steps that run one stored procedure, named by the persisted procedureId. The
 * procedure definition is fetched through the ORM on first use and cached, as is the database data
 * for its folder. Input and output parameter descriptions are rebuilt from the definition's keys
 * on every read and copied into the persisted fields when they differ. These descriptions feed
 * InputData and the "Exec" outcome scenario. Subclasses implement Run and can use
 * GetParamByDataDescription to turn a description and a value into a ProcedureParam.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using System.Data;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	public abstract class BaseProcStep : BaseDatabaseStep, ISyncStep, IDataConsumer, IDataProducer, IExportable
	{
		/// <summary>
		/// Persisted with the step's configuration; the InputParameters getter overwrites it when
		/// it no longer matches the definition.
		/// </summary>
		[WritableValue]
		private DataDescription[] inputParameters = null;
		[WritableValue]
		protected DataDescription[] outputParameters = null;
		[WritableValue]
		protected string procedureId;

		/// <summary>
		/// Nothing in this class clears this cache, so it keeps the definition fetched for the
		/// first procedureId it saw.
		/// </summary>
		private DatabaseStoredProcedureDefinition procedure;
		private DatabaseData databaseData;

		public abstract ResultData Run(StepStartData data);

		protected const string OUTCOME_PATH = "Exec";

		public BaseProcStep()
		{

		}
		public BaseProcStep(string procedureId)
		{
			this.procedureId = procedureId;
		}

		protected DatabaseStoredProcedureDefinition Procedure
		{
			get
			{
				// A fetch that returns null is tried again on the next read, because null also
				// means "not fetched yet".
				if (string.IsNullOrEmpty(this.procedureId))
					return null;
				if (procedure == null)
				{
					ORM<DatabaseStoredProcedureDefinition> orm = new ORM<DatabaseStoredProcedureDefinition>();
					procedure = orm.Fetch(this.procedureId);
				}
				return procedure;
			}
		}

		protected override AbstractDatabaseDefinition DatabaseObjectDefinition => Procedure;

		protected override DatabaseData CurrentDatabaseData
		{
			get
			{
				if (Procedure == null)
					return null;
				if (databaseData == null)
				{
					// Looked up for the current user context and the procedure's folder, then
					// reused on later reads.
					databaseData = DatabaseDataService.Instance.GetDataBaseData(UserContextHolder.GetCurrent(), Procedure.EntityFolderID);
				}
				return databaseData;
			}
		}

		protected DataDescription[] InputParameters
		{
			get
			{
				if (Procedure == null || string.IsNullOrEmpty(this.procedureId))
					return new DataDescription[0];

				List<DataDescription> inputParameters = new List<DataDescription>();
				// InputOutput keys fall into both lists: for keys A (Input) and B (InputOutput),
				// the inputs are [A, B] and the outputs are [B].
				foreach (ProcedureParameterDefinition key in (from k in Procedure.Keys where k.Direction == ParameterDirection.Input || k.Direction == ParameterDirection.InputOutput select k))
				{
					inputParameters.Add(new DataDescription(new QuameVex(DatabaseDriver.ConvertDBTypeToNetType(key.DBTypeName)), key.Name));
				}
				// A value passed to the setter survives only while it equals the list built from
				// the definition; otherwise the built list replaces it.
				if (ArrayUtilities.IsEmpty(this.inputParameters) || !ArrayUtilities.AreEqual(this.inputParameters, inputParameters.ToArray()))
				{
					this.inputParameters = inputParameters.ToArray();
				}
				return this.inputParameters;
			}
			set
			{
				this.inputParameters = value;
			}
		}

		protected virtual DataDescription[] OutputParameters
		{
			get
			{
				if (Procedure == null || string.IsNullOrEmpty(this.procedureId))
					return new DataDescription[0];

				List<DataDescription> outputParameters = new List<DataDescription>();
				foreach (ProcedureParameterDefinition key in (from k in Procedure.Keys where k.Direction == ParameterDirection.Output || k.Direction == ParameterDirection.InputOutput select k))
				{
					outputParameters.Add(new DataDescription(new QuameVex(DatabaseDriver.ConvertDBTypeToNetType(key.DBTypeName)), key.Name));
				}
				if (ArrayUtilities.IsEmpty(this.outputParameters) || !ArrayUtilities.AreEqual(this.outputParameters, outputParameters.ToArray()))
				{
					this.outputParameters = outputParameters.ToArray();
				}
				return this.outputParameters;
			}
			set
			{
				this.outputParameters = value;
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> outputScenarios = new List<OutcomeScenarioData>(base.OutcomeScenarios);
				// With no outputs, the Exec scenario carries no data; otherwise it carries the
				// output descriptions.
				if (this.OutputParameters == null || this.OutputParameters.Length == 0)
					outputScenarios.Add(new OutcomeScenarioData(OUTCOME_PATH));
				else
					outputScenarios.Add(new OutcomeScenarioData(OUTCOME_PATH, this.OutputParameters));
				return outputScenarios.ToArray();
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				// The base step's inputs come first and the procedure's input parameters are
				// appended after them.
				List<DataDescription> inputData = new List<DataDescription>(base.InputData);
				DataDescription[] additionalInputData = this.InputParameters;
				if (additionalInputData != null && additionalInputData.Length > 0)
				{
					inputData.AddRange(additionalInputData);
				}

				return inputData.ToArray();
			}
		}

		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> result = new List<ValidationIssue>();
			result.AddRange(base.GetValidationIssues());

			if (this.Procedure == null)
			{
				// This is also reported when procedureId is empty, and then the message shows a
				// blank id.
				result.Add(new ValidationIssue("The ProcedureDefinition " + this.procedureId + " does not exist in current configuration"));
			}

			return result.ToArray();
		}

		protected ProcedureParam GetParamByDataDescription(DataDescription param, object value)
		{
			// Expects a resolved Procedure. If no key matches the name, the parameter uses the
			// description's native type and IsQuoted stays false.
			ProcedureParameterDefinition keyParam = Procedure.Keys.FirstOrDefault(k => k.Name == param.Name);
			IORMFieldConverter converter = keyParam != null ? DatabaseDriver.GetMappingConverter(keyParam.DBTypeName) : null;
			bool isQuoted = keyParam != null && keyParam.IsQuoted;
			
			ProcedureParam retVal = converter != null
				? new ProcedureParam(param.Name, value, converter)				
				{
					IsQuoted = isQuoted
				}
				: new ProcedureParam(param.Name, value, param.Type.GetNativeType())
				{
					IsQuoted = isQuoted
				};
		
			return retVal;
		}

		public IORMEntity[] GetExportEntities(IORMEntity[] entities)
		{
			// Returns the definition only when the list does not already contain it, so repeated
			// exports add it once.
			if (Procedure != null && !entities.Contains(Procedure))
			{
				return new IORMEntity[] { Procedure };
			}

			return new IORMEntity[0];
		}
	}
}

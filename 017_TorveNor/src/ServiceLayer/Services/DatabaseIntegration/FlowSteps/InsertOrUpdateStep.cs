using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	/// <summary>
	/// Flow step that writes one table row per input object: the row with the object's key values
	/// is updated when it exists, otherwise the object is inserted.
	/// </summary>
	[Writable]
	public class InsertOrUpdateStep : BaseUpdatedStep
	{
		private const string OUTCOME_PATH = "Saved";

		public InsertOrUpdateStep()
		{
		}

		public InsertOrUpdateStep(string tableDefinitionId)
			: base(tableDefinitionId)
		{
		}

		protected override string GetOutcomePath()
		{
			return OUTCOME_PATH;
		}

		/// <summary>
		/// Builds one insert-or-update per object in "Saved Objects"; the key fields go to the
		/// primary key values that decide between the two, the other fields to the values.
		/// </summary>
		protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
		{
			IList savedObjects = CheckList(data.Data["Saved Objects"]);

			List<NoReturnSqlStatement> result = new List<NoReturnSqlStatement>();
			ParameterDefinition[] fields = GetFieldKeys();

			foreach (Object objectToSave in savedObjects)
			{
				InsertOrUpdateStatement statement = new InsertOrUpdateStatement(TableDefinition.TableName, TableDefinition.SchemaName, false, TableDefinition.IdentityColumn) { IsTableNameQuoted = TableDefinition.IsTableNameQuoted };
				FillListFieldValues(objectToSave, statement.Values, TableDefinition, true);

				// Maps object member names to database column names, as UpdateStep does.
				Dictionary<string, string> dictionary = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(objectToSave.GetType());
				foreach (DataDescription field in GetAllKeys())
				{
					string fieldName = field.Name;
					if (dictionary.ContainsKey(field.Name))
					{
						fieldName = dictionary[field.Name];
					}

					var fieldDefinition = fields.First(f => f.Name == field.Name);
					IORMFieldConverter converter = this.DatabaseDriver.GetMappingConverter(fieldDefinition.DBTypeName);
					statement.PrimaryKeyValues.Add(new FieldSetValue(field.Name, DataUtilities.GetValue(objectToSave, fieldName, false, true), converter) { IsQuoted = fieldDefinition.IsQuoted });
				}
				result.Add(statement);
			}

			return result.ToArray();
		}

		public override DataDescription[] InputData
		{
			get
			{
				List<DataDescription> data = new List<DataDescription>(base.InputData);
				data.Add(new DataDescription(DynamicTableType, "Saved Objects", true, false, false));
				return data.ToArray();
			}
		}

		public override string StepName
		{
			get
			{
				return string.Format("Insert or Update {0}", TableDefinition != null ? TableDefinition.EntityName : string.Empty);
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>(base.OutcomeScenarios);
				scenarios.Add(new OutcomeScenarioData(GetOutcomePath()));
				return scenarios.ToArray();
			}
		}
	}
}

/*
 * Turns each object in the "Updated Objects" input into one UPDATE statement on the step's table.
 * Column values are filled from the object, and one equality WHERE condition is added per key from
 * GetAllKeys. Each key value is read from the object through the type-to-field mapping and
 * converted with the driver's converter for the key's database type. TableDefinition,
 * DatabaseDriver and the key helpers come from BaseUpdatedStep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Data.Common;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
	[Writable]
	public class UpdateStep : BaseUpdatedStep
	{
		private const string OUTCOME_PATH = "Updated";

		public UpdateStep()
		{
		}

		public UpdateStep(string tableDefinitionId)
			: base(tableDefinitionId)
		{

		}

		protected override string GetOutcomePath()
		{
			return OUTCOME_PATH;
		}

		protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
		{
			object persistedObject = data.Data["Updated Objects"];
			IList insertedObjects = CheckList(persistedObject);

			List<NoReturnSqlStatement> result = new List<NoReturnSqlStatement>();
			// Field definitions are loaded once per call and searched for each key below.
			ParameterDefinition[] fields = GetFieldKeys();

			foreach (Object objectToInsert in insertedObjects)
			{
				UpdateStatement updateStatement = new UpdateStatement(TableDefinition.TableName, TableDefinition.SchemaName) { IsTableNameQuoted = TableDefinition.IsTableNameQuoted };
				FillListFieldValues(objectToInsert, updateStatement.Values, TableDefinition, false);

				// When a key name has an entry here, its value is the member read from the object;
				// otherwise the key name is used, so key CustomerId with no entry reads member
				// CustomerId.
				Dictionary<string, string> dictionary = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(objectToInsert.GetType());

				DataDescription[] keys = GetAllKeys();
				for (int i = 0; i < keys.Length; i++)
				{
					DataDescription field = keys[i];
					string fieldName = field.Name;
					if (dictionary.ContainsKey(field.Name))
					{
						fieldName = dictionary[field.Name];
					}

					// First throws InvalidOperationException when a key has no field definition of
					// the same name.
					var fieldDefinition = fields.First(f => f.Name == field.Name);
					IORMFieldConverter converter = this.DatabaseDriver.GetMappingConverter(fieldDefinition.DBTypeName);
					// The column in the condition is the key's own name, made safe by the driver
					// with its quoting flag, not the mapped member name.
					updateStatement.WhereConditions.Add(new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(field.Name, fieldDefinition.IsQuoted), QueryMatchType.Equals, DataUtilities.GetValue(objectToInsert, fieldName, false, true)) { FieldConverter = converter });
				}
				result.Add(updateStatement);
			}

			return result.ToArray();
		}

		public override DataDescription[] InputData
		{
			get
			{
				List<DataDescription> data = new List<DataDescription>(base.InputData);
				data.Add(new DataDescription(DynamicTableType, "Updated Objects", true, false, false));
				return data.ToArray();
			}
		}

		public override string StepName
		{
			get
			{
				// With no table definition the name is just "Update " followed by nothing.
				return string.Format("Update {0}", TableDefinition != null ? TableDefinition.EntityName : string.Empty);
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>(base.OutcomeScenarios);
				// The Updated outcome is appended after every scenario the base class supplies.
				scenarios.Add(new OutcomeScenarioData(GetOutcomePath()));
				return scenarios.ToArray();
			}
		}
	}
}

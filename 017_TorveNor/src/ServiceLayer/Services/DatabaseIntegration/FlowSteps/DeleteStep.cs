/*
 * Deletes table rows that match a list of input objects by key. GetUpdatedStatements builds one
 * DELETE per object in the "Deleted Objects" input, each with a WHERE clause that ANDs an equality
 * for every key field, and returns them to BaseUpdatedStep. The step adds a "Deleted" exit to the
 * base outcomes, and that input to the base inputs.
 */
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
	/// Flow step that deletes one table row per input object, matching rows by the table's key
	/// fields.
	/// </summary>
	[Writable]
	public class DeleteStep : BaseUpdatedStep
	{
		private const string OUTCOME_PATH = "Deleted";

		public DeleteStep()
		{
		}

		public DeleteStep(string tableDefinitionId)
			: base(tableDefinitionId)
		{
		}

		protected override string GetOutcomePath()
		{
			return OUTCOME_PATH;
		}

		/// <summary>
		/// Builds one DELETE per object in "Deleted Objects", its WHERE holding an equality per key
		/// field; an empty list gives no statements.
		/// </summary>
		protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
		{
			// The key must match the input name declared in InputData.
			IList deletedObjects = CheckList(data.Data["Deleted Objects"]);

			List<NoReturnSqlStatement> result = new List<NoReturnSqlStatement>();
			// Fetched once and searched for every key of every object.
			ParameterDefinition[] fields = GetFieldKeys();

			foreach (Object objectToDelete in deletedObjects)
			{
				DeleteStatement deleteStatement = new DeleteStatement() { TableName = TableDefinition.TableName, SchemaName = TableDefinition.SchemaName, IsTableNameQuoted = TableDefinition.IsTableNameQuoted };

				// Maps object member names to database column names, as UpdateStep does.
				Dictionary<string, string> dictionary = DatabaseDefinitionsHelper.GetTypeToDatabaseFieldMappingDictionary(objectToDelete.GetType());

				List<WhereCondition> conditions = new List<WhereCondition>();
				// Every key adds one equality, and all are ANDed; with keys Id and Region this
				// gives WHERE Id = x AND Region = y.
				foreach (DataDescription field in GetAllKeys())
				{
					string fieldName = field.Name;
					// The mapped member name is used only to read the value from the object.
					if (dictionary.ContainsKey(field.Name))
					{
						fieldName = dictionary[field.Name];
					}

					// First throws if a key has no matching field definition.
					var fieldDefinition = fields.First(f => f.Name == field.Name);
					// The converter is chosen by the column's database type name and attached to
					// the condition.
					IORMFieldConverter converter = this.DatabaseDriver.GetMappingConverter(fieldDefinition.DBTypeName);
					conditions.Add(new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(field.Name, fieldDefinition.IsQuoted), QueryMatchType.Equals, DataUtilities.GetValue(objectToDelete, fieldName, false, true)) { FieldConverter = converter });
				}
				deleteStatement.WhereSets.Add(new AndWhereSet(conditions.ToArray()));
				result.Add(deleteStatement);
			}

			return result.ToArray();
		}

		public override DataDescription[] InputData
		{
			get
			{
				List<DataDescription> data = new List<DataDescription>(base.InputData);
				// The list of objects is typed by the table's dynamic type.
				data.Add(new DataDescription(DynamicTableType, "Deleted Objects", true, false, false));
				return data.ToArray();
			}
		}

		public override string StepName
		{
			get
			{
				// With no definition loaded the name reads "Delete from " with nothing after it.
				return string.Format("Delete from {0}", TableDefinition != null ? TableDefinition.EntityName : string.Empty);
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

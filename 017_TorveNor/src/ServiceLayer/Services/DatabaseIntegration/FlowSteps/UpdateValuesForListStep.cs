/*
 * Builds one SQL UPDATE that writes the same field values to every row whose first key is in a
 * supplied list of ids. The "Ids to Update" input becomes an in-list condition. Every other input
 * value is copied by name onto a new instance of the table's native type, and FillListFieldValues
 * reads that instance to fill the statement's values. Fields whose mapping is still an
 * IgnoreInputMapping are then removed from the values, which is the default for every writable
 * field. The step exposes the ids input plus one input per writable field, and appends an
 * "Updated" outcome to the base outcomes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class UpdateValuesForListStep : BaseUpdatedStep
    {
        #region Input names
        private const string INPUT_IDS_TO_UPDATE = "Ids to Update";
        #endregion

        #region Outcome names
        private const string OUTCOME_PATH = "Updated";
        #endregion

        #region Implemented Methods
        protected override string GetOutcomePath()
        {
            return OUTCOME_PATH;
        }
        /// <summary>
        /// When no table definition is loaded, the name is just the prefix with a trailing space.
        /// </summary>
        public override string StepName { get { return "Update Values for List " + (TableDefinition != null ? TableDefinition.EntityName : ""); } }

        public UpdateValuesForListStep() { }
        public UpdateValuesForListStep(string tableDefinitionId)
            : base(tableDefinitionId)
        {

        }

        protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
        {
            // The ids input is read as an IList through CheckList before anything else is built.
            IList inputIds = CheckList(data.Data[INPUT_IDS_TO_UPDATE]);
            List<NoReturnSqlStatement> toReturn = new List<NoReturnSqlStatement>();
            object instance = Activator.CreateInstance(SelveNo.GetNativeType(DynamicTableType));
            // Every input except the ids list is copied onto the instance by property name.
            foreach (KeyValuePairDataStructure dValue in data.GetDataValues().Where(m => m.Key != INPUT_IDS_TO_UPDATE))
            {
                DataUtilities.SetValue(instance, dValue.Key, dValue.Value);
            }
            UpdateStatement updateStatement = new UpdateStatement(TableDefinition.TableName, TableDefinition.SchemaName);
            updateStatement.IsTableNameQuoted = TableDefinition.IsTableNameQuoted;
            FillListFieldValues(instance, updateStatement.Values, TableDefinition, false);

            // To avoid updating a field we don't know, remove it here
            foreach (IgnoreInputMapping input in FlowStep.InputMapping.OfType<IgnoreInputMapping>())
            {
                // Each IgnoreInputMapping names a field the designer left unmapped, and its value
                // is removed by matching FieldName. Without this step, unmapped fields would be
                // written with whatever the instance holds.
                updateStatement.Values.Remove(updateStatement.Values.FirstOrDefault(m => m.FieldName == input.InputDataName));
            }
            // Only the first key from GetAllKeys is used, looked up by name among the field keys.
            // First throws InvalidOperationException when there are no keys or no field matches.
            ParameterDefinition keyField = GetFieldKeys().First(f => f.Name == GetAllKeys().First().Name);
            FieldInListCondition fieldInListCondition = new FieldInListCondition(keyField.Name);
            // The value converter is chosen from the driver using the key column's database type
            // name.
            fieldInListCondition.FieldConverter = DatabaseDriver.GetMappingConverter(keyField.DBTypeName);
            // For example, ids "3" and "7" both go into this one condition, so a single statement
            // updates both rows.
            fieldInListCondition.Values.AddRange(inputIds);
            updateStatement.WhereConditions.Add(fieldInListCondition);
            // The result always holds exactly one statement.
            toReturn.Add(updateStatement);
            return toReturn.ToArray();
        }

        public override IInputMapping[] DefaultInputs
        {
            get
            {
                // Produces one IgnoreInputMapping for each writable field of the dynamic type,
                // using the same names as InputData. Fields the designer never maps therefore stay
                // ignored and are removed when the statement is built.
                return DataUtilities
                .GetDataDescriptionsForType(DynamicTableType, DataDescriptionType.Write)
                .Select(dd => new IgnoreInputMapping { InputDataName = dd.Name })
                .Cast<IInputMapping>()
                .ToArray();
            }
        }
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> returnList = new List<DataDescription>();
                returnList.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_IDS_TO_UPDATE, true, false, false));
                // We always want to get the list of descriptions for all editable properties:
                returnList.AddRange(DataUtilities
                                     .GetDataDescriptionsForType(DynamicTableType, DataDescriptionType.Write)
                                     .ToList());
                return returnList.ToArray();
            }
        }
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // The base outcomes are kept first, and "Updated" is appended last.
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                // Add standard Updated outcome
                scenarios.Add(new OutcomeScenarioData(GetOutcomePath()));
                return scenarios.ToArray();

            }
        }
        #endregion
    }
}

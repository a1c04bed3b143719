using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    /// <summary>
    /// Flow step that issues one UPDATE on the row whose keys equal the key inputs, setting only
    /// the columns whose inputs are mapped; ignored inputs leave their columns unchanged.
    /// </summary>
    [Writable]
    public class SelectiveUpdateStep : BaseUpdatedStep
    {
        #region Outcome names
        private const string OUTCOME_PATH = "Updated";
        #endregion

        #region Implemented Methods
        protected override string GetOutcomePath()
        {
            return OUTCOME_PATH;
        }
        public override string StepName { get { return "Selective Update " + (TableDefinition != null ? TableDefinition.EntityName : ""); } }

        public SelectiveUpdateStep() { }
        public SelectiveUpdateStep(string tableDefinitionId)
            : base(tableDefinitionId)
        {

        }

        protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
        {
            // A blank instance of the table's type carries the input values so FillListFieldValues
            // can read them like a normal row object.
            object instance = Activator.CreateInstance(SelveNo.GetNativeType(DynamicTableType));
            foreach (KeyValuePairDataStructure dValue in data.GetDataValues())
            {
                DataUtilities.SetValue(instance, dValue.Key, dValue.Value);
            }
            UpdateStatement updateStatement = new UpdateStatement(TableDefinition.TableName, TableDefinition.SchemaName);
            updateStatement.IsTableNameQuoted = TableDefinition.IsTableNameQuoted;
            FillListFieldValues(instance, updateStatement.Values, TableDefinition, true);

            // Ignored inputs are not updated
            foreach (IgnoreInputMapping input in FlowStep.InputMapping.OfType<IgnoreInputMapping>())
            {
                updateStatement.Values.Remove(updateStatement.Values.FirstOrDefault(m => m.FieldName == input.InputDataName));
            }

            // Every key becomes an equality condition on the key input of the same name.
            foreach (ParameterDefinition keyField in GetFieldKeys())
            {
                FieldWhereCondition condition = new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(keyField.Name, keyField.IsQuoted), QueryMatchType.Equals, data.Data[keyField.Name]);
                condition.FieldConverter = DatabaseDriver.GetMappingConverter(keyField.DBTypeName);
                updateStatement.WhereConditions.Add(condition);
            }
            return new NoReturnSqlStatement[] { updateStatement };
        }

        public override IInputMapping[] DefaultInputs
        {
            get
            {
                // By default every column other than the keys is ignored; the user maps the
                // columns to update.
                string[] keyNames = GetAllKeys().Select(k => k.Name).ToArray();
                return DataUtilities
                .GetDataDescriptionsForType(DynamicTableType, DataDescriptionType.Write)
                .Where(dd => !keyNames.Contains(dd.Name))
                .Select(dd => new IgnoreInputMapping { InputDataName = dd.Name })
                .Cast<IInputMapping>()
                .ToArray();
            }
        }
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> returnList = new List<DataDescription>(base.InputData);
                returnList.AddRange(GetAllKeys());
                string[] keyNames = GetAllKeys().Select(k => k.Name).ToArray();
                returnList.AddRange(DataUtilities
                                     .GetDataDescriptionsForType(DynamicTableType, DataDescriptionType.Write)
                                     .Where(dd => !keyNames.Contains(dd.Name)));
                return returnList.ToArray();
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
        #endregion
    }
}

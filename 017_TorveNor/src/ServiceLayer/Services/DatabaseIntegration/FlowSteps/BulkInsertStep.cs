/*
 * Inserts a list of objects into the step's table with a single bulk copy instead of per-row
 * statements. Run reads the "Inserted Objects" input and normalizes it with CheckList. It then
 * builds a DataTable whose columns and values come from the members of the table's dynamic type,
 * and passes that to the driver's IBulkCopy implementation. Run is overridden, so the inherited
 * statement path and rows-affected handling are not used here. Any exception is returned as the
 * error outcome with the message and full text.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class BulkInsertStep : BaseUpdatedStep
    {

        /// <summary>
        /// The same key is declared in InputData and read in Run, so the two stay in step.
        /// </summary>
        private const string INPUT_VALUES = "Inserted Objects";
        private const string OUTCOME_PATH = "Inserted";
        public BulkInsertStep()
        {
        }

        public BulkInsertStep(string tableDefinitionId) : base(tableDefinitionId)
        {
        }

        protected override string GetOutcomePath()
        {
            return BulkInsertStep.OUTCOME_PATH;
        }

        /// <summary>
        /// Returns an empty array; the overridden Run never calls this.
        /// </summary>
        protected override NoReturnSqlStatement[] GetUpdatedStatements(StepStartData data)
        {
            return new List<NoReturnSqlStatement>().ToArray();
        }

        protected InsertAndGetIdentityStatement[] GetInsertStatements(StepStartData data)
        {
            return new List<InsertAndGetIdentityStatement>().ToArray();
        }

        public override ResultData Run(StepStartData data)
        {
            try
            {
                object objs = data.Data[BulkInsertStep.INPUT_VALUES];

                // A non-list input is replaced by a new instance of the dynamic type instead of
                // raising an error.
                IList valuesList = this.CheckList(objs);

                // An empty list skips the bulk copy and still returns Inserted. If the driver does
                // not implement IBulkCopy, the null cast result throws and the catch below turns
                // it into the error outcome.
                if(valuesList.Count > 0)
                {
                    (DatabaseDriver as IBulkCopy).BulkCopy(this.TableDefinition.ConnectionString, this.TableDefinition.TableName, GetSourceTable(valuesList), BulkCopyOptions.Default);
                }
                
                return new ResultData(BulkInsertStep.OUTCOME_PATH);
            }
            catch (Exception ex)
            {
                Dictionary<string, object> data1 = new Dictionary<string, object>() { { BaseDatabaseStep.ERROR_MESSAGE_VAR_NAME, ex.Message } };
                data1.Add(BaseDatabaseStep.ERROR_MESSAGE_FULL_VAR_NAME, ex.ToString());
                return new ResultData(BaseDatabaseStep.ERROR_PATH, data1);
            }
        }

        /// <summary>
        /// Returns null when the dynamic type is unknown. Otherwise it makes one column per data
        /// member of the type, named by converting the property name to a database field name.
        /// </summary>
        public System.Data.DataTable GetSchemaTable()
        {
            if (this.DynamicTableType == null)
            {
                return null;
            }
            System.Data.DataTable table = new System.Data.DataTable(TableDefinition.TableName);
            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(this.DynamicTableType.GetNativeType(), true, false);

            foreach (DataMemberAccessor dma in accessors)
            {
                Type type = dma.DataType;
                // DataColumn does not accept Nullable<T> as its DataType, so nullable members are
                // given their underlying type.
                if (type.IsNullable())
                {
                    type = Nullable.GetUnderlyingType(dma.DataType) ?? type;
                }

                string columnName = StringUtils.GetDataBaseFieldNameFromPropertyName(dma.Name);
                // If two members convert to the same column name, the first one keeps the column.
                if (!table.Columns.Contains(columnName))
                {
                    DataColumn column = new DataColumn()
                    {
                        ColumnName = columnName,
                        DataType = type
                    };
                    table.Columns.Add(column);
                }

            }

            return table;
        }

        /// <summary>
        /// Fills the schema table with one row per object, reading every member of the dynamic type
        /// into its column.
        /// </summary>
        public System.Data.DataTable GetSourceTable(IList values)
        {
            System.Data.DataTable table = GetSchemaTable();
            if (table == null)
                return null;

            // Clears the name that GetSchemaTable set from the table definition; the destination
            // table name is passed to BulkCopy separately.
            table.TableName = "";

            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(this.DynamicTableType.GetNativeType(), true, false);

            foreach (object obj in values) {

                DataRow row = table.NewRow();


                foreach(DataMemberAccessor dma in accessors)
                {
                    Type type = dma.DataType;
                    if (type.IsArray)
                        type = type.GetElementType();

                    string columnName = StringUtils.GetDataBaseFieldNameFromPropertyName(dma.Name);
                    object val = dma.GetValue(obj);
                    // DataRow needs DBNull.Value rather than null to store a missing value.
                    row[columnName] = val == null ? DBNull.Value : val;
                }

                table.Rows.Add(row);
            }

            return table;

        }

        /// <summary>
        /// Appends the list input, typed as the dynamic table type, to the base inputs.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> fields = new List<DataDescription>(base.InputData);
                fields.Add(new DataDescription(DynamicTableType, BulkInsertStep.INPUT_VALUES, true, false, false));
                return fields.ToArray();
            }
        }

        public override string StepName
        {
            // Falls back to an empty entity name when the definition cannot be loaded.
            get { return string.Format("Bulk Insert to {0}", TableDefinition != null ? TableDefinition.EntityName : String.Empty); }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Base outcomes are kept, including "No Rows Affected" when selected, although
                // this Run never returns that path.
                List<OutcomeScenarioData> outcome = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                if (TableDefinition == null)
                    return outcome.ToArray();

                outcome.Add(new OutcomeScenarioData(OUTCOME_PATH));
                return outcome.ToArray();
            }
        }

    }
}

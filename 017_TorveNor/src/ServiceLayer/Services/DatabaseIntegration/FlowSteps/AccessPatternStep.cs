/*
 * Flow step that selects the rows of one table that match a named access definition, taking that
 * access's fields as step inputs. GetAccessFields resolves the field list from the table
 * definition, and FieldNeededAsStepInput caches it. InputData exposes those fields to the flow.
 * GetSqlStatement turns each field into an equality condition whose value is read from the
 * matching input at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    internal class AccessPatternStep<T> : BaseResultStep<T>, IDataConsumer
        where T : BaseDatabaseTableDefinition
    {
		[WritableValue]
		private string accessName;

        [WritableValue] 
        private DataDescription[] fieldNeededAsStepInput = new DataDescription[0];

		public AccessPatternStep()
		{
		}

		public AccessPatternStep(string tableDefinitionId, string accessName)
			: base(tableDefinitionId)
		{
            this.accessName = accessName;
		}

        private DataDescription[] FieldNeededAsStepInput
        {
            get
            {
                // An empty array counts as not yet computed, so an access with no matching fields
                // is looked up again on every read.
                if (ArrayUtilities.IsEmpty(this.fieldNeededAsStepInput))
                    fieldNeededAsStepInput = GetAccessFields();

                return fieldNeededAsStepInput;
            }
            set
            {
                fieldNeededAsStepInput = value;
            }
        }

        private DataDescription[] GetAccessFields()
        {
            if (this.TableDefinition == null)
                return new DataDescription[0];

            // Field names of the first access definition whose Name equals accessName.
            String[] FieldNames = TableDefinition.AccessDefinitions.Where(a => a.Name == accessName).FirstOrDefault().FieldNames;
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            foreach (ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition param in TableDefinition.Fields)
            {
                // Fields keep the table's field order, not the access definition's order, and
                // access names that are not table fields are dropped.
                if (FieldNames.Contains(param.Name))
                    dataDescriptions.Add(new DataDescription(new QuameVex(DatabaseDriver.ConvertDBTypeToNetType(param.DBTypeName)), param.Name));
            }

            return dataDescriptions.ToArray();
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>(base.InputData);
                inputData.AddRange(FieldNeededAsStepInput);
                return inputData.ToArray();
            }
        }

        public override ReturnSetSQLStatement GetSqlStatement(StepStartData data)
        {
            SimpleSelectStatement statement = new SimpleSelectStatement(TableDefinition.TableName);
            statement.Fields.AddRange(
                this.TableDefinition.Fields.Select(f=>f.Name)
                );
            AndWhereSet whereSet = new AndWhereSet();

            foreach (DataDescription paramID in FieldNeededAsStepInput)
            {
                // All conditions go into one AND set. For example, access fields A and B give A =
                // data[A] AND B = data[B], with each value looked up by field name in the step
                // input.
                whereSet.WhereConditions.Add(new FieldWhereCondition(paramID.Name,QueryMatchType.Equals,data.Data[paramID.Name]));
            }
            statement.WhereSets.Add(whereSet);

            return statement;
		}

        public override string StepName
        {
            get { return string.Format("Get all from {0}", accessName); }
        }
    }
}

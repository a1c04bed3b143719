/*
 * Abstract base for flow steps that run a row-returning query and pass the rows to the next step
 * as a list. Subclasses supply the statement through GetSqlStatement. Run executes it
 * synchronously against the table's database, wraps each row as a DynamicObject of the table's
 * dynamic type, and stores the array under OutputVariableName on the "Done" outcome. Any exception
 * becomes the error outcome carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public abstract class BaseResultStep : BaseTableStep, ISyncStep
    {
        private const string OUTCOME_PATH = "Done";

        [WritableValue]
		private string outputVariableName;

        protected BaseResultStep()
        {
        }

		protected BaseResultStep(string tableDefinitionId) : base(tableDefinitionId)
		{
            // Default output name derived from the table name; for example, table ORDERS gives
            // ORDERS_Result. This reads TableDefinition, so it relies on the base constructor
            // having already stored the id.
            this.outputVariableName = this.TableDefinition.TableName + "_Result";
		}

		public abstract ReturnSetSQLStatement GetSqlStatement(StepStartData data);

        public virtual ResultData Run(StepStartData data)
        {
            try
            {
                ReturnSetSQLStatement statement = this.GetSqlStatement(data);
                // The connection string comes from the step input when UseCustomConnectionString
                // is set and otherwise from the database record. The agent id is likewise either
                // read from the input at runtime or taken from the configured AgentID.
                TorveNor.Data.DataTypes.QueryPreview queryPreview = TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.QueryDefinitionService.Instance.RunReturnSetSQLStatementSync(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.CurrentDatabaseData.DBType, UseCustomConnectionString ? (string)data.Data[CONNECTION_STRING]: this.CurrentDatabaseData.ConnectionString, statement,
                   (this.GetAgentIdAtRuntime ? this.GetAgentId(data) : AgentID), this.CurrentDatabaseData.EntityId);
                ArrayList resultObject = new ArrayList();

                foreach (TorveNor.Data.DataTypes.RowInfo rowInfo in queryPreview.Rows)
                {
                    DecisionsDefinedType decisionsDefinedType = (DecisionsDefinedType)DynamicTableType;
                    // Row data passes through BaseDatabaseStep.UpdateRowDataPair, with the type's
                    // definition id, before it becomes the object's Data.
                    BaseDatabaseStep.UpdateRowDataPair(rowInfo.Data, decisionsDefinedType.DefinitionId);
                    DynamicObject dynamicObject = new DynamicObject(decisionsDefinedType) { Data = rowInfo.Data };

                    resultObject.Add(dynamicObject);
                }

                ResultData resultData = new ResultData(OUTCOME_PATH);
                resultData[this.OutputVariableName] = resultObject.ToArray(typeof(DynamicObject));

                return resultData;
            }
            catch (Exception e)
            {
                Dictionary<string, object> messageFromSql = new Dictionary<string, object>();
                messageFromSql.Add(ERROR_MESSAGE_VAR_NAME, e.Message);
                return new ResultData(ERROR_PATH, messageFromSql);
            }
        }

        [EmptyStringRule]
        public string OutputVariableName
		{
			get 
			{
				return outputVariableName; 				
			}
			set
			{
				outputVariableName = value; 
			}
		}

        public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<DataDescription> dataPassedToNextStep = new List<DataDescription>();

                // The list output is declared only when both an output name and the dynamic type
                // exist.
                if (!string.IsNullOrWhiteSpace(this.OutputVariableName))
					if (DynamicTableType != null)
                    {
                        DataDescription dataDescription = new DataDescription(this.DynamicTableType, this.OutputVariableName);
                        dataDescription.IsList = true;
                        dataPassedToNextStep.Add( dataDescription );
                    }

                if (dataPassedToNextStep.Count > 0)
                {
                    return new List<OutcomeScenarioData>(base.OutcomeScenarios)
                    {
                        new OutcomeScenarioData(OUTCOME_PATH,dataPassedToNextStep.ToArray() )
                    }.ToArray();
                }
                else
                    return new OutcomeScenarioData[0];
            }
        }
    }
}

/*
 * Flow step that rolls back the database transaction passed in as its "Transaction" input,
 * mirroring the commit step. It always leaves through "Done", even when no transaction was
 * supplied.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    public class RollbackTransactionStep : BaseFlowAwareStep, IAddedToFlow
    {
        protected const string OUTCOME_PATH = "Done";
        protected const string TRANSACTION_DATA = "Transaction";

        public string StepName { get => string.Format("Rollback"); }

        #region IFlowAwareStep

        public ResultData Run(StepStartData data)
        {
            // The key must match the InputData name. A value of another type makes this cast
            // throw.
            TransactionData transData = ((TransactionData)data.Data[TRANSACTION_DATA]);

            // Without a transaction nothing is rolled back, but the flow still continues on Done.
            if (transData != null)
            {
                transData.GetDatabaseServer().Rollback();
            }

            return new ResultData(OUTCOME_PATH);
        }

        public void AddedToFlow()
        {
            // The default name "Rollback" is applied only when both Flow and FlowStep are present.
            if (this.Flow != null && FlowStep != null)
            {
                FlowEditService.SetDefaultStepName(Flow, FlowStep, StepName);
            }
        }

        public void RemovedFromFlow()
        {
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // This step adds nothing to an export.
            return new IORMEntity[0];
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // There is one outcome and it carries no output data.
                return new List<OutcomeScenarioData> {
                    new OutcomeScenarioData(OUTCOME_PATH)
                }.ToArray();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new List<DataDescription> {
                    new DataDescription(typeof(TransactionData),  TRANSACTION_DATA)
                }.ToArray();
            }
        }
        #endregion
    }
}

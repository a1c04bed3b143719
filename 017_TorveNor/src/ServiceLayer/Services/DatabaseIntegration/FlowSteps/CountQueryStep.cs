/*
 * Flow step that runs the configured query through RunQueryForCount and returns the result as an
 * int named "Count" on the "Done" path. Any exception, including a failed int conversion, goes to
 * the error path with the short and full message.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    internal class CountQueryStep : BaseQueryStep
    {
        private const string OUTCOME_PATH = "Done";
        private const string MESSAGES_COUNT_VAR_NAME = "Count";

        public CountQueryStep() : base() { }

        public CountQueryStep(string queryDefinitionId)
            : base(queryDefinitionId) { }



        public ResultData Run(StepStartData data)
        {
            try
            {
                // Parameters are built from the incoming step data, so the values mapped into the
                // step reach the query.
                var count = RunQueryForCount(data, new SqlQueryWithParams(Query.Query, GetCommandParams(data).ToArray()));
                
                Dictionary<string, object> outcomeData = new Dictionary<string, object>();
                // Convert.ToInt32 throws OverflowException for counts beyond the int range. The
                // catch below turns that into the error outcome.
                outcomeData.Add(MESSAGES_COUNT_VAR_NAME, Convert.ToInt32(count));

                return new ResultData(OUTCOME_PATH, outcomeData);
            }
            catch (Exception e)
            {

                var errorData = new Dictionary<string, object>()
                {
                    { ERROR_MESSAGE_VAR_NAME, e.Message },
                    { ERROR_MESSAGE_FULL_VAR_NAME, e.ToString() }
                };

                return new ResultData(ERROR_PATH, errorData);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Starts from the base class's paths and adds Done. The type and name declared
                // here must match what Run places in outcomeData.
                List<OutcomeScenarioData> paths = new List<OutcomeScenarioData>(base.OutcomeScenarios);

                paths.Add(new OutcomeScenarioData(OUTCOME_PATH, new DataDescription[] {
                    new DataDescription(typeof(int), MESSAGES_COUNT_VAR_NAME)
                }));

                return paths.ToArray();
            }
        }
    }
}

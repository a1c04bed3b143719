using System;
using System.Diagnostics;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Runs a rule over sample data: one sample for the debugger, or every sample of a sample set
    /// to count how often each outcome is reached.
    /// </summary>
    public static class RuleSamplingEngine
    {
        public static RuleEngine.RuleEngineOutput RunSampleData(Rule rule, DataPair[] data, string trackingId)
        {
            return RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(rule, data ?? new DataPair[0], trackingId);
        }

        /// <summary>
        /// A sample that fails is counted as an error and the run goes on with the next one.
        /// </summary>
        public static RuleSampleSetEvaluation RunSampleSet(Rule rule, string sampleSetId)
        {
            ISampleSetDataProvider provider = rule.GetSampleSetProvider(sampleSetId);
            if (provider == null)
            {
                throw new LoggedException("Sample set " + sampleSetId + " not found.");
            }

            RuleSampleSetEvaluation evaluation = new RuleSampleSetEvaluation(rule, provider);
            Stopwatch watch = Stopwatch.StartNew();
            int size = 0;
            foreach (ISample sample in provider.GetSampleList(null, null, 0) ?? new ISample[0])
            {
                size++;
                try
                {
                    evaluation.CountResult(RunSampleData(rule, provider.GetSampleDataById(sample.Id), null));
                }
                catch (Exception ex)
                {
                    evaluation.CountException(ex);
                }
            }
            watch.Stop();
            evaluation.Summarize(size, watch.Elapsed);
            return evaluation;
        }
    }
}

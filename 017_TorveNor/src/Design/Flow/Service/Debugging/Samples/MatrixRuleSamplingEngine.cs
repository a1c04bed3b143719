using System;
using System.Diagnostics;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Runs a matrix rule over every sample of a sample set and counts how often each result
    /// comes out.
    /// </summary>
    public static class MatrixRuleSamplingEngine
    {
        private const string RESULT_NAME = "Result";

        /// <summary>
        /// A sample that fails is counted as an error and the run goes on with the next one.
        /// </summary>
        public static SampleSetDataCoverage RunSampleSet(MatrixRule rule, string sampleSetId)
        {
            ISampleSetDataProvider provider = rule.GetSampleSetProvider(sampleSetId);
            if (provider == null)
            {
                throw new LoggedException("Sample set " + sampleSetId + " not found.");
            }

            SampleSetDataCoverage coverage = new SampleSetDataCoverage(new[] { RESULT_NAME }, provider);
            Stopwatch watch = Stopwatch.StartNew();
            int size = 0;
            foreach (ISample sample in provider.GetSampleList(null, null, 0) ?? new ISample[0])
            {
                size++;
                try
                {
                    object result = MatrixRuleEngine.RunMatrixRule(rule, provider.GetSampleDataById(sample.Id), null);
                    coverage.CountData(new[] { new DataPair(RESULT_NAME, result) });
                }
                catch (Exception ex)
                {
                    coverage.CountException(ex);
                }
            }
            watch.Stop();
            coverage.Summarize(size, watch.Elapsed);
            return coverage;
        }
    }
}

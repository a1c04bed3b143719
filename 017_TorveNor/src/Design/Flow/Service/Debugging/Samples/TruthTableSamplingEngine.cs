using System;
using System.Diagnostics;
using System.Linq;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// Runs a truth table over sample data: one sample for the debugger, or every sample of a
    /// sample set to count how often each result comes out.
    /// </summary>
    public static class TruthTableSamplingEngine
    {
        private const string RESULT_NAME = "Result";

        public static TruthTableResult[] RunSampleData(Rule rule, DataPair[] data, string trackingId, RunTruthTableOptions options)
        {
            TruthTableResult[] results = TruthTableEngine.RunTruthTable(rule, data ?? new DataPair[0], trackingId) ?? new TruthTableResult[0];
            if (options == RunTruthTableOptions.FirstMatchOnly)
            {
                return results.Take(1).ToArray();
            }
            return results;
        }

        /// <summary>
        /// Each sample counts the values of the rows it matched; a sample that fails is counted as
        /// an error and the run goes on with the next one.
        /// </summary>
        public static SampleSetDataCoverage RunSampleSet(Rule rule, string sampleSetId)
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
                    TruthTableResult[] results = RunSampleData(rule, provider.GetSampleDataById(sample.Id), null, RunTruthTableOptions.AllMatches);
                    coverage.CountData(results.Select(r => new DataPair(RESULT_NAME, r.Value)).ToArray());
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

/*
 * Groups sample outputs by their combination of output values and counts how often each
 * combination occurs. CountData finds or creates an entry through Add and then increments it.
 * Summarize must run after all counting, so that the percentages use the final total.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class SampleSetDataCoverage : SampleSetStatistics
    {
        /// <summary>
        /// The list keeps entries in order of first appearance, unless putFirst moves a new entry
        /// to the front.
        /// </summary>
        private List<OutputDataCoverage> coverages = new List<OutputDataCoverage>();

        public SampleSetDataCoverage(string[] outputDataNames, ISampleSetDataProvider provider) : base()
        {
            OutputDataNames = outputDataNames;
        }

        [DataMember]
        public string[] OutputDataNames { get; private set; }

        [DataMember]
        public OutputDataCoverage[] Coverage
        {
            get
            {
                // Each read returns a new array copied from the list.
                return coverages.ToArray();
            }
            set
            {
            }
        }
        public void CountData(DataPair[] data, string key = null, bool putFirst = false)
        {
            Add(data, key, putFirst).IncrementCount();
        }

        public OutputDataCoverage Add(DataPair[] data, string key = null, bool putFirst = false)
        {
            // An explicit key takes precedence; otherwise the key is built from the output values.
            key = key ?? BuildKey(data);
            // The search is linear. A matching entry is returned as it is, keeping the data it was
            // first created with.
            var cov = coverages.FirstOrDefault(c => c.Key == key);
            if (cov == null)
            {
                cov = new OutputDataCoverage(key, data);
                if (putFirst)
                {
                    coverages.Insert(0, cov);
                }
                else
                {
                    coverages.Add(cov);
                }
            }
            return cov;
        }

        private string BuildKey(DataPair[] data)
        {
            // For example, output values 1 and null produce "1, ", because a null value joins as
            // empty text.
            return String.Join(", ", data.Select(dp => dp?.OutputValue?.ToString()));
        }

        public override void Summarize(int size, TimeSpan totalTime)
        {
            base.Summarize(size, totalTime);
            // For example, counts of 3 and 1 give a total of 4, which sets the percentages to 75
            // and 25.
            int totalNumber = coverages.Sum(c => c.Count);
            foreach (OutputDataCoverage coverage in coverages)
            {
                coverage.UpdatePercent(totalNumber);
            }
        }
    }
}

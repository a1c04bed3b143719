/*
 * Records one distinct set of output values from a sample run, its display text, how many samples
 * produced it and its share of the total. A caller builds it, calls IncrementCount once per
 * matching sample, then calls UpdatePercent once the total is known.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class OutputDataCoverage
    {
        public OutputDataCoverage(string key, DataPair[] data = null)
        {
            Key = key;
            Data = data;
            if (Data != null)
            {
                // A null pair or a null output value gives a null display entry, so DisplayValues
                // keeps the same indexes as Data; when Data is null, DisplayValues stays null.
                DisplayValues = Data.Select(dp => dp == null || dp.OutputValue == null ? null 
                                            : CultureHelper.ConvertToDisplayText(dp.OutputValue)).ToArray();
            }
        }

        [DataMember]
        public string Key { get; private set; }
        /// <summary>
        /// Data has no DataMember attribute, so it is not serialized; only its display text
        /// travels.
        /// </summary>
        public DataPair[] Data { get; private set; }
        [DataMember]
        public string[] DisplayValues { get; private set; }
        [DataMember]
        public int Count { get; private set; }
        [DataMember]
        public double Percent { get; private set; }
        public void IncrementCount()
        {
            Count++;
        }

        public void UpdatePercent(int totalNumber)
        {
            // A zero total leaves Percent at its previous value; for example, a Count of 3 against
            // a total of 12 gives 25.
            if (totalNumber != 0)
            {
                Percent = ((double)Count) / ((double)totalNumber) * 100;
            }
        }
    }
}

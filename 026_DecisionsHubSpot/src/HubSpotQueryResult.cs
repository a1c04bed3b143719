using TorveNor;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Decisions.HubSpot
{
    /// <summary>
    /// This class is used to create a return type on our generic function RunHubSpotQueryMultiResult so it can parse
    /// the information that we got from the hubspot multiple data return via API and then return it not as raw data.
    /// The DataContract attribute must be used if we want to return a class type with properties instead of just using the ones that are already in
    /// TorveNor.
    /// </summary>
    [DataContract]
    public class HubSpotQueryResult
    {
        public HubSpotQueryResult()
        {

        }
        /// <summary>
        /// The constructor used by RunHubSpotQueryMultiResult. The parameterless constructor is
        /// kept for serialization.
        /// </summary>
        public HubSpotQueryResult(string lastOffset, bool hasMore, object[] objectData)
        {
            LastOffset = lastOffset;
            HasMore = hasMore;
            Records = ConvertToDataRow(objectData);
        }

        [DataMember]
        public bool HasMore { get; set; }

        /// <summary>
        /// An empty string when the query was run without an offset field.
        /// </summary>
        [DataMember]
        public string LastOffset { get; set; }

        [DataMember]
        public DynamicDataRow[] Records { get; set; }

        /// <summary>
        /// A function to parse the returned object data from hubSpot returns into a DynamicDataRow which is the return data
        /// that is accepted by the HubSpotQueryResult
        /// </summary>
        private DynamicDataRow[] ConvertToDataRow(object[] objectData)
        {
            List<DynamicDataRow> records = new List<DynamicDataRow>();

            List<DataPair> dataPairs = new List<DataPair>();

            // Every record must be a JSON object, because a cast to Dictionary fails on any other
            // element, and a null array throws. An empty array gives no rows.
            foreach (Dictionary<string, object> eachObject in objectData)
            {
                // One list is reused for every record. This works because ToArray copies the pairs
                // before the list is cleared for the next record.
                dataPairs.Clear();
                foreach (var key in eachObject.Keys)
                {
                    dataPairs.Add(new DataPair(key, eachObject[key]));
                }
                records.Add(new DynamicDataRow(dataPairs.ToArray()));
            }

            return records.ToArray();
        }

    }
}

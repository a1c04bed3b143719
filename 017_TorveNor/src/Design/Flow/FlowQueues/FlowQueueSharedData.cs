using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.FlowQueues
{
    /// <summary>
    /// This class stores data for a particular flow execution.
    /// </summary>
    [ORMEntity]
    public class FlowQueueSharedData : BaseORMEntity
    {
        /// <summary>
        /// The ID for this entity.
        /// </summary>
        public string Id
        {
            get => id;
            set => id = value;
        }
        [ORMPrimaryKeyField]
        private string id;

        /// <summary>
        /// The shared data; never null.
        /// </summary>
        public DataPair[] Data
        {
            // A missing value reads as a fresh empty array, so items placed in that returned array
            // are not stored unless it is assigned back.
            get => data ?? new DataPair[0];
            set => data = value;
        }
        [ORMField(typeof(ORMDataPairFieldConverter))]
        private DataPair[] data;

        /// <summary>
        /// This is an ID used to join together all of the FlowQueueSharedData used for a batch of flows
        /// </summary>
        public string BatchId
        {
            get => batchId;
            set => batchId = value;
        }
        /// <summary>
        /// Several records share one BatchId, so this value is not unique on its own.
        /// </summary>
        [ORMField]
        private string batchId;

        public DateTime CreatedOn
        {
            get => createdOn;
            set => createdOn = value;
        }
        [ORMField]
        private DateTime createdOn = DateUtilities.Now();
    }
}

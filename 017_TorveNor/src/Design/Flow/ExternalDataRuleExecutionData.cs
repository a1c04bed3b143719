/*
 * Carries a string identifier and an array of row data pairs through data-contract serialization.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class ExternalDataRuleExecutionData
    {
        [DataMember]
        public string Id
        {
            get{return id;}
            set{id = value;}
        }

        [DataMember]
        public DataPair[] RowData { get; set; }

        /// <summary>
        /// Each constructed instance gets a fresh GUID, but deserialization skips initializers, so
        /// Id comes from the payload.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
    }
}

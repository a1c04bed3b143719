/*
 * A serializable display payload for one matrix cell, made of its text, summary text, folder id,
 * actions and data pairs. Every property is a DataMember, so all of them travel with the contract.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Matrix
{
    [DataContract]
    public class IntersectionDisplayData
    {
        [DataMember]
        public string Text
        {
            get; set;
        }

        [DataMember]
        public string SummaryText
        {
            get; set;
        }

        [DataMember]
        public string FolderId
        {
            get; set;
        }

        [DataMember]
        public EntityReportAction[] Actions
        {
            get; set;
        }

        [DataMember]
        public DataPair[] Data
        {
            get;
            set;
        }
    }
}

/*
 * Node of a report tree that nests through Children and flags whether an entry is a report,
 * snapshot, favourite, default or user view, with view source folder and id values.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportForTree
    {
        public ReportForTree()
        {

        }
        /// <summary>
        /// Takes the id from the report's ElementRegistrationID and marks the node as a report;
        /// every other flag stays false and Children stays null.
        /// </summary>
        public ReportForTree(ReportInfo reportInfo)
            : this()
        {
            this.Id = reportInfo.ElementRegistrationID;
            this.Name = reportInfo.Name;
            this.IsReport = true;
        }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsReport { get; set; }
        [DataMember]
        public bool IsSnapshot { get; set; }
        [DataMember]
        public bool IsFavorite { get; set; }
        [DataMember]
        public bool IsDefault { get; set; }
        [DataMember]
        public ReportForTree[] Children { get; set; }

        [DataMember]
        public bool IsUserView { get; set; }

        [DataMember]
        public string ViewSourceFolderId { get; set; }

        [DataMember]
        public string ViewSourceId { get; set; }
    }
}

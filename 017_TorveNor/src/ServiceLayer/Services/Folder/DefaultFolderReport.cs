/*
 * A serializable data contract that names a report by id and display name, with an Order that is
 * 100 until a caller sets another value.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class DefaultFolderReport
    {
        private string reportId;
        private int order = 100;

        [DataMember]
        public string ReportId
        {
            get { return reportId; }
            set { reportId = value; }
        }

        [DataMember]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        [DataMember]
        public String ReportName { get; set; }
    }
}

/*
 * Wraps a viewed report's result data with the report's name, description and folder, so one
 * object carries both the output and its labels.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class OutputReportResultData
    {
        [DataMember]
        public string ReportName { get; set; }

        [DataMember]
        public string ReportDescription { get; set; }

        [DataMember]
        public string Folder { get; set; }

        [DataMember]
        public ViewReportResultData ViewResultData { get; set; }

    }
}

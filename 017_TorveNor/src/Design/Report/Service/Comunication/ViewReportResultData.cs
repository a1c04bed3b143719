/*
 * Result for viewing a report, adding client-side grouping, charts, snapshot schedule settings, a
 * refresh flag and an error message to ResultData.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ViewReportResultData : ResultData
    {

        
        [DataMember]
        public string[] ClientGroupBy { get; set; }
        [DataMember]
        public ChartInfo[] Charts { get; set; }
        [DataMember]
        public bool EnableSnapshot { get; set; }
        [DataMember]
        public bool TakeSnapshotOnSchedule { get; set; }
        [DataMember]
        public bool SnapshotScheduleStartImmediately { get; set; }
        [DataMember]
        public System.DateTime SnapshotScheduleStartOn { get; set; }
        [DataMember]
        public byte SnapshotScheduleHours { get; set; }
        [DataMember]
        public byte SnapshotScheduleMinutes { get; set; }
        [DataMember]
        public byte SnapshotScheduleDays { get; set; }
        /// <summary>
        /// Has no DataMember attribute, so it is left out of the data contract and is not
        /// serialized with the rest.
        /// </summary>
        public bool IsRefreshing { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Runs after the ResultData constructor, so all five arrays, these two and the three
        /// inherited ones, start empty.
        /// </summary>
        public ViewReportResultData()
        {
            ClientGroupBy = new string[0];
            Charts = new ChartInfo[0];
        }
    }
}

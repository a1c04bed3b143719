/*
 * Report-level settings edited as a group: snapshot enabling and scheduling, API and run-step
 * generation with their names, output type naming, paging and default ordering.
 */
using TorveNor.Data.ORMapper;
using NVelocity;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportPropertyData
    {
        [DataMember]
        public bool EnableSnapshot { get; set; }
        [DataMember]
        public bool GenerateRunApi { get; set; }
        [DataMember]
        public string GeneratedReportApiName { get; set; }
        [DataMember]
        public bool GenerateRunStep { get; set; }
        [DataMember]
        public bool SpecifyOutputTypeName { get; set; }
        [DataMember]
        public string GeneratedDataTypeName { get; set; }
        [DataMember]
        public bool UsePaging { get; set; }
        /// <summary>
        /// RowsPerPage is a plain int that nothing here checks against UsePaging; zero or negative
        /// values pass through unchanged.
        /// </summary>
        [DataMember]
        public int RowsPerPage { get; set; }
        [DataMember]
        public ORMResultOrder Order { get; set; }
        [DataMember]
        public string OrderByField { get; set; }
        [DataMember]
        public bool TakeSnapshotOnSchedule { get; set; }
        [DataMember]
        public bool SnapshotScheduleStartImmediately { get; set; }
        [DataMember]
        public DateTime SnapshotScheduleStartOn { get; set; }
        /// <summary>
        /// Hours, minutes and days are bytes, so each holds 0 to 255; nothing here limits minutes
        /// to 59 or hours to 23.
        /// </summary>
        [DataMember]
        public byte SnapshotScheduleHours { get; set; }
        [DataMember]
        public byte SnapshotScheduleMinutes { get; set; }
        [DataMember]
        public byte SnapshotScheduleDays { get; set; }
    }
}

/*
 * Serializable data contract for one calendar entry: the entity it refers to (id, type, name), the
 * actions offered on it, its report colors, and the start and end of the time span it covers.
 */
using TorveNor.Design.Report.Service.Comunication;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Calendar {
    [DataContract]
    public class CalendarItem {
        [DataMember]
        public string EntityId { get; set; }

        [DataMember]
        public string EntityType { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public EntityReportAction[] EntityActions { get; set; }

        [DataMember]
        public ReportColors Colors { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }
    }
}

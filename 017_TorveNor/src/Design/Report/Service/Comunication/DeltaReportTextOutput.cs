/*
 * Describes one changed text row of a report as a delta: the kind of change, the row itself, a
 * reference position given as an EntityReportAction, and a position type.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class DeltaReportTextOutput
    {
        private DeltaReportRowType type;
        private ReportTextOutput changedRow;
        private EntityReportAction referencePosition;
        private DeltaReportRowPositionType positionType;

        [DataMember]
        public DeltaReportRowType Type
        {
            get { return type; }
            set { type = value; }
        }
        [DataMember]
        public ReportTextOutput ChangedRow
        {
            get { return changedRow; }
            set { changedRow = value; }
        }
        [DataMember]
        public EntityReportAction ReferencePosition
        {
            get { return referencePosition; }
            set { referencePosition = value; }
        }

        [DataMember]
        public DeltaReportRowPositionType PositionType
        {
            get { return positionType; }
            set { positionType = value; }
        }

        /// <summary>
        /// Gives a readable label for logs and debugging: "Text Delta Row " followed by the text of
        /// the Type value.
        /// </summary>
        public override string ToString()
        {
            return "Text Delta Row " + this.Type.ToString();
        }

        /// <summary>
        /// Parameterless constructor, so serializers and callers can create the object and fill its
        /// properties afterwards.
        /// </summary>
        public DeltaReportTextOutput() { }

    }

}

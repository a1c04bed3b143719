/*
 * Describes one change to a displayed report: the kind of change, the row concerned, a reference
 * action and a position type. It is a plain data contract whose properties are backed by fields,
 * and ToString reports only the change type.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class DeltaReportRow
    {
        private DeltaReportRowType type;
        private ReportRow changedRow;
        private EntityReportAction referencePosition;
        private DeltaReportRowPositionType positionType;

        /// <summary>
        /// All four properties are DataMembers, so every field travels when the delta is
        /// serialized.
        /// </summary>
        [DataMember]
        public DeltaReportRowType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            } 
        }

        [DataMember]
        public ReportRow ChangedRow
        {
            get
            {
                return this.changedRow;
            }
            set
            {
                this.changedRow = value;
            }
        }

        [DataMember]
        public EntityReportAction ReferencePosition
        {
            get
            {
                return this.referencePosition;
            }
            set
            {
                this.referencePosition = value;
            }
        }

        [DataMember]
        public DeltaReportRowPositionType PositionType
        {
            get
            {
                return this.positionType;
            }
            set
            {
                this.positionType = value;
            }
        }

        public override string ToString()
        {
            // For a Type value named X this returns "Delta Row X"; the row itself is not included.
            return "Delta Row " + this.Type.ToString();
        }

    }
}

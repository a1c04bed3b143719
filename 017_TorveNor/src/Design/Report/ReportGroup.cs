/*
 * A tree node of grouped report output. It holds a group name, a column title, subtotal rows, data
 * rows, nested subgroups and a level number. Each field is marked [WritableValue] for
 * configuration storage, and each property carries [DataMember]. The accessors hand out the stored
 * arrays themselves, so callers share them with this object. GroupLevel is kept exactly as
 * assigned, and nothing here ties it to how deeply the group sits inside another group's
 * SubGroups.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    public class ReportGroup
    {
        [WritableValue]
        private String name;
        [WritableValue]
        private String columnTitle;
        [WritableValue]
        private DynamicDataRow[] subTotals;
        [WritableValue]
        private DynamicDataRow[] dataRows;
        /// <summary>
        /// Nesting is expressed through this array of the same type, so a whole group hierarchy is
        /// stored and serialized by recursing through this field.
        /// </summary>
        [WritableValue]
        private ReportGroup[] subGroups;
        [WritableValue]
        private int groupLevel;

        [DataMember]
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [DataMember]
        public String ColumnTitle
        {
            get
            {
                return this.columnTitle;
            }
            set
            {
                this.columnTitle = value;
            }
        }

        [DataMember]
        public DynamicDataRow[] SubTotals
        {
            get { return this.subTotals; }
            set { this.subTotals = value; }
        }

        [DataMember]
        public DynamicDataRow[] DataRows
        {
            get { return this.dataRows; }
            set { this.dataRows = value; }
        }

        [DataMember]
        public ReportGroup[] SubGroups
        {
            get { return this.subGroups; }
            set { this.subGroups = value; }
        }

        [DataMember]
        public int GroupLevel
        {
            get
            {
                return this.groupLevel;
            }
            set
            {
                this.groupLevel = value;
            }
        }
    }
}

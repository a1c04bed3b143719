/*
 * Describes one output column of a report: its name, width, filter, value format, alignment and
 * wrapping. Every field is marked [WritableValue] for configuration storage. Only Name, Width,
 * Filter and ValueFormat also carry [DataMember]. A DataContract serializer therefore leaves out
 * Alignment and Wrapping, although configuration storage still keeps them.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    public class ColumnData
    {
        [WritableValue]
        private String name;

        [WritableValue]
        private int width;
        [WritableValue]
        private String filter;
        [WritableValue]
        private String valueFormat;
        [WritableValue]
        private TextAlignment alignment;
        [WritableValue]
        private TextWrapping wrapping;

        [DataMember]
        public String Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        public int Width
        {
            get { return this.width; }
            set
            {
                this.width = value;
            }
        }
        [DataMember]
        public String Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                this.filter = value;
            }
        }

        [DataMember]
        public String ValueFormat
        {
            get
            {
                return this.valueFormat;
            }
            set
            {
                this.valueFormat = value;
            }
        }

        /// <summary>
        /// Has no [DataMember], so it is lost when the object goes through data-contract
        /// serialization.
        /// </summary>
        public TextAlignment Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                this.alignment = value;
            }
        }

        public TextWrapping Wrapping
        {
            get
            {
                return this.wrapping;
            }
            set
            {
                this.wrapping = value;
            }
        }

    }
}

using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Describes one column of a report by its field name.
    /// </summary>
    [DataContract]
    public class ColumnInfo
    {
        /// <summary>
        /// The field name
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Is this column want calculated live?
        /// </summary>
        [DataMember]
        public bool IsCalculated
        {
            get;
            set;
        }

    }
}

/*
 * Data contract shape of a query result preview: column descriptions plus rows of data pairs, with
 * no logic of their own.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.DataTypes
{

    [DataContract]
    public class ColumnInfo
    {
        [DataMember]
        public string ColumnName { get; set; }
        [DataMember]
        public string FullTypeName { get; set; }
        [DataMember]
        public bool AllowNull { get; set; }
    }
    [DataContract]
    public class RowInfo
    {
        /// <summary>
        /// Nothing in these types ties a row's pairs to the Columns array by count or order.
        /// </summary>
        [DataMember]
        public DataPair[] Data { get; set; }
    }

    [DataContract]
    public class QueryPreview
    {
        [DataMember]
        public ColumnInfo[] Columns { get; set; }
        [DataMember]
        public RowInfo[] Rows { get; set; }
    }
}

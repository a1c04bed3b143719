/*
 * Serializable result pairing a table template with an array of data pairs; neither member has a
 * default value.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Text.Cells
{
    [DataContract]
    public class CellsMergeResult
    {
        [DataMember]
        public TableTemplate Template { get; set; }

        [DataMember]
        public ServiceLayer.Services.ContextData.DataPair[] Data { get; set; }
    }
}

using System.Runtime.Serialization;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// This is used to return Flow ids for both inputs of the matrix - left and top. 
    /// </summary>
    [DataContract]
    public sealed class MatrixRuleDebugEntities
    {
        /// <summary>
        /// Flow id of the left-hand input of the matrix. LeftFlowEntities holds the data pairs from
        /// the same edit session.
        /// </summary>
        [DataMember]
        public string LeftFlowId { get; set; }
        /// <summary>
        /// Flow id of the top input. It is filled from the same edit session as LeftFlowId, so the
        /// two describe one matrix layout.
        /// </summary>
        [DataMember]
        public string TopFlowId { get; set; }
        [DataMember]
        public MatrixRuleType MatrixRuleType { get; set; }
        [DataMember]
        public DataPair[] LeftFlowEntities { get; set; }
        [DataMember]
        public DataPair[] TopFlowEntities { get; set; }
        [DataMember]
        public MatrixIntersectionInfo[] Intersections { get; set; }
    }
}

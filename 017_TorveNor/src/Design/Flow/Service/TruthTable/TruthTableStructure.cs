/*
 * Data contract holding rule return and parameter arrays plus first-row data. RuleReturns and
 * FirstRowData can be set only within this assembly.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    [DataContract]
    public class TruthTableStructure
    {
        [DataMember]
        public RuleParameter[] RuleReturns { get; internal set; }

        [DataMember]
        public RuleParameter[] RuleParameters { get; set; }

        [DataMember]
        public RuleRowStructure FirstRowData { get; internal set; }
    }
}

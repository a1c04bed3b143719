/*
 * Empty data contract: a serialized instance carries no data members, only its type.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.TruthTable
{
    [DataContract]
    public class TruthTableServiceIgnoreMapping
    {
    }
}

/*
 * Declares an empty data-contract class with no members of its own.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    public class BaseSimpleFlowData
    {
    }
}

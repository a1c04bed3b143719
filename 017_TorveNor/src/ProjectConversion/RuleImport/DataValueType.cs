/*
 * Where a rule import data value comes from: Null, InputData, or Constant.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion.RuleImport
{
    [DataContract]
    public enum DataValueType
    {
        Null,

        InputData,

        Constant,
    }
}

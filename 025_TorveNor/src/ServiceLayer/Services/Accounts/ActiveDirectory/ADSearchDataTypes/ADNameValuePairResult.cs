/*
 * Data contract holding one Name and one Value string; the parameterless constructor leaves both
 * null, and the other constructor sets both.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes
{
    [DataContract]
    public class ADNameValuePairResult
    {
        public ADNameValuePairResult()
        {
        }

        public ADNameValuePairResult(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Value { get; set; }
    }
}

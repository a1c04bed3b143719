/*
 * Carries a name and value pair for displaying a rule result; both are data contract members, set
 * by the constructor or the properties.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public sealed class RuleResultDisplayData
    {
        #region Constructor

        public RuleResultDisplayData(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        #endregion

        #region Properties

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
        #endregion
    }
}

using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// One named exit of a flow, form, step or rule, with the data it carries.
    /// </summary>
    [DataContract]
    public class OutcomeDefinition
    {
        /// <summary>
        /// The name of the outcome - required
        /// </summary>
        [DataMember]
        public string OutcomeName { get; set; }
        /// <summary>
        /// The data that flows out of the outcome in question
        /// </summary>
        [DataMember]
        public DataDefinition[] OutcomeData { get; set; }
    }
}

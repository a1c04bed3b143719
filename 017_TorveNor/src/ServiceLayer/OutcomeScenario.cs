using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// One outcome path of a form component and whether the component's data is required,
    /// optional or not used on it.
    /// </summary>
    [DataContract]
    public class OutcomeScenario
    {
        [DataMember]
        public string OutcomePath { get; set; }

        [DataMember]
        public OutcomeType OutcomeType { get; set; }

        /// <summary>
        /// One scenario per path: Required when the path is in required, else Optional when it is
        /// in optional, else NotUsed. A null path list gives an empty array.
        /// </summary>
        public static OutcomeScenario[] GetOutcomeScenarios(string[] outcomePaths, string[] required, string[] optional)
        {
            return (outcomePaths ?? new string[0]).Select(path => new OutcomeScenario
            {
                OutcomePath = path,
                OutcomeType = (required ?? new string[0]).Contains(path) ? OutcomeType.Required
                    : (optional ?? new string[0]).Contains(path) ? OutcomeType.Optional
                    : OutcomeType.NotUsed
            }).ToArray();
        }
    }
}

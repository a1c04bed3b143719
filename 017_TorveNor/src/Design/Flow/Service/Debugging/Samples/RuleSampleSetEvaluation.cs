/*
 * Counts how a rule's results over a sample set split between the true, false and missing-data
 * paths. These counts sit on top of the shared run statistics.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class RuleSampleSetEvaluation : SampleSetStatistics
    {
        [DataMember]
        public int TrueNumber { get; protected set; }
        [DataMember]
        public int? FalseNumber { get; protected set; }
        [DataMember]
        public int? MissingNumber { get; protected set; }
        public RuleSampleSetEvaluation(Rule rule, ISampleSetDataProvider provider) : base()
        {
            // Null marks a path the rule does not have, and null + 1 stays null, so counts on that
            // path stay null.
            FalseNumber = rule.HasElseOutput ? 0 : (int?)null;
            MissingNumber = rule.HasMissingOutput ? 0 : (int?)null;
        }
        public void CountResult(RuleEngine.RuleEngineOutput output)
        {
            // A null output is skipped and not counted.
            if (output != null)
            {
                switch (output.OutputPath)
                {
                    case RuleOutputPath.True: TrueNumber++; break;
                    case RuleOutputPath.False: FalseNumber = FalseNumber + 1; break;
                    case RuleOutputPath.MissingData: MissingNumber = MissingNumber + 1; break;
                    // An output path outside the three known ones aborts counting with an
                    // exception.
                    default: throw new LoggedException("Unknown rule output path: " + output.OutputPath.ToString());
                }
            }
        }
    }
}

using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Test an element registration (Step, Rule, or Flow) for the number of outcomes that it has.  Use this filter contrived search situations and for collecting a pool of outcome-free steps.
    /// </summary>
    public class OutcomesCountSearchFilter : BaseEntitySearchIterationFilter
    {
        /// <summary>
        /// The number of live outcomes to test for 
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Include a secondary test for each outcome to make sure it has data.
        /// as a more strict enforcement of outcomes with data; Count is then the least number of outcomes
        /// </summary>
        public bool TestForAtLeastOneData { get; set; }

        public OutcomesCountSearchFilter(int count, bool testForAtLeastOne = false)
        {
            Count = count;
            TestForAtLeastOneData = testForAtLeastOne;
        }

        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            if (entity is ElementRegistration reg)
            {
                // A registration with no outcome array counts as having zero outcomes, so it
                // passes only when Count is 0.
                if (reg.OutcomeData == null)
                {
                    return Count == 0;
                }

                if (TestForAtLeastOneData)
                {
                    // With the data test Count is a minimum, so a registration with three
                    // outcomes passes a filter built with Count 1 when each outcome has data.
                    if (reg.OutcomeData.Length < Count)
                    {
                        return false;
                    }
                    // All on an empty array is true, so with Count 0 and an empty array this check
                    // passes.
                    return reg.OutcomeData.All(od => od.OutputData != null && od.OutputData.Length > 0);
                }
                return reg.OutcomeData.Length == Count;
            }

            return false;
        }

        /// <summary>
        /// Returns no conditions, so the outcome test is applied only in memory through
        /// IsAvailableInResults.
        /// </summary>
        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            return System.Array.Empty<WhereCondition>();
        }
    }

    /// <summary>
    /// filter steps to eliminate all "dead-ends" - steps which do not have any connected outcomes, or their outcomes do not have data
    /// </summary>
    public class AtLeastOneDataSearchFilter : OutcomesCountSearchFilter, IEntitySearchFilter
    {
        /// <summary>
        /// Passes only registrations with at least one outcome, each with non-empty output data.
        /// </summary>
        public AtLeastOneDataSearchFilter() : base(1, true)
        {
        }
    }
}

/*
 * Carries the outcome of ObjectNodeService.GetComparisonResult, which is a caller-supplied name
 * and one ValueCompareDifferences value starting at None; both fields are marked WritableValue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    [Writable()]
    public class ValueComparisonResult
    {
        [WritableValue()]
        private string name = null;

        [WritableValue()]
        private ValueCompareDifferences differences = ValueCompareDifferences.None;

        public string Name { get => name; set => name = value; }
        public ValueCompareDifferences Differences { get => differences; set => differences = value; }
    }
}

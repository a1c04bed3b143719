/*
 * Holds one comparison summary, a name and a ValueCompareDifferences value, as filled in by
 * ObjectNodeService.GetComparisonResult. Both backing fields carry WritableValue to go with the
 * class's Writable attribute.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    [Writable]
    public class ValueComparisonResult
    {
        [WritableValue]
        private string name;

        [WritableValue]
        private ValueCompareDifferences differences;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public ValueCompareDifferences Differences
        {
            get
            {
                return this.differences;
            }
            set
            {
                this.differences = value;
            }
        }
    }
}

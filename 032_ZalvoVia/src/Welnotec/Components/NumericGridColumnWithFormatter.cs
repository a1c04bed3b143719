/*
 * Adds a persisted NumberFormat to the formatter column, so a numeric column stores its format
 * together with its formatter.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
    [Writable]
    public class NumericGridColumnWithFormatter : GridColumnWithFormatter
    {
        public NumericGridColumnWithFormatter()
        {
        }

        [WritableValue]
        public NumberFormat NumberFormat { get; set; }
    }
}

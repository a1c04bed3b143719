/*
 * Describes one field of a fixed-width record: where it starts, how many characters it spans,
 * which property receives it, how the text is converted, and the fallback text used when the slice
 * is blank.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    /// <summary>
    /// Defines mapping information used by runtime import step.
    /// </summary>
    [Writable]
    public class DynamicFixedPositionMapping
    {
        /// <summary>
        /// StartPosition is zero-based, because ImportFixedDynamicStep passes it straight to
        /// Substring along with NumberOfCharacters.
        /// </summary>
        [WritableValue]
        public int StartPosition
        {
            get;
            set;
        }

        [WritableValue]
        public int NumberOfCharacters
        {
            get;
            set;
        }

        [WritableValue]
        public string FieldName
        {
            get;
            set;
        }

        [WritableValue]
        public ImportCSVType FieldType
        {
            get;
            set;
        }

        [WritableValue]
        public string DefaultValue
        {
            get;
            set;
        }

        [WritableValue]
        public string DateParseMask
        {
            get;
            set;
        }

        /// <summary>
        /// Gives a short label for a mapping, for example "5-3 =&gt; Code".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1} => {2}", this.StartPosition, this.NumberOfCharacters, this.FieldName);
        }
    }
}

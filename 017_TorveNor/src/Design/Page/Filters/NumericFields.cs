using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Value for a numeric between min and max
    /// </summary>
    [Writable]
    [DataContract]
    public class NumericFields : INumericDataFilterValue
    {
        /// <summary>
        /// Default constructor
        /// Sets the Between match type default
        /// </summary>
        public NumericFields()
        {
            // Between is the only match type for a min and max pair, and the private setter keeps
            // it fixed outside this class.
            this.MatchType = NumericRangeType.Between;
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        /// <inheritdoc />
        [DataMember]
        public PersonalizationArea Area
        {
            // Always DataFilters; the empty setter only absorbs assignments made during
            // deserialisation.
            get => PersonalizationArea.DataFilters;
            internal set { }
        }

        /// <summary>
        /// The match type of the filter
        /// </summary>
        [WritableValue]
        [DataMember]
        public NumericRangeType MatchType { get; private set; }

        /// <summary>
        /// The should be above this value to match
        /// </summary>
        [WritableValue]
        [DataMember]
        public double Above { get; set; }

        /// <summary>
        /// The should be below this value to match
        /// </summary>
        [WritableValue]
        [DataMember]
        public double Below { get; set; }

        /// <inheritdoc />
        [PropertyHidden]
        [WritableValue]
        [DataMember]
        public PersonalizationScopeDef PersonalizationScope { get; set; }

        /// <inheritdoc />
        [WritableValue]
        [DataMember]
        public bool Stored { get; set; }
    }
}

using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// A filter value for a single number
    /// </summary>
    [Writable]
    [DataContract]
    public class NumericField : INumericDataFilterValue
    {
        /// <summary>
        /// Default constructor
        /// Sets the Above match type default
        /// </summary>
        public NumericField()
        {
            // Above is the default comparison until the user picks Below or Equals in the editor.
            this.MatchType = NumericRangeType.Above;
            // Default scope definition, unlike NumericRange's parameterised constructor, which
            // sets part and user scope.
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        /// <inheritdoc />
        [DataMember]
        public PersonalizationArea Area
        {
            // Always DataFilters; the empty setter lets serializers assign the member without
            // changing it.
            get => PersonalizationArea.DataFilters;
            internal set { }
        }

        /// <summary>
        /// The match type of the filter
        /// </summary>
        [WritableValue]
        [DataMember]
        public NumericRangeType MatchType { get; set; }

        /// <summary>
        /// The value
        /// </summary>
        [WritableValue]
        [DataMember]
        public double Value { get; set; }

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

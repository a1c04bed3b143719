using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Value for a numeric range
    /// </summary>
    [Writable]
    [DataContract]
    public class NumericRange : INumericDataFilterValue
    {
        /// <summary>
        /// Default constructor
        /// Sets the Above, Below, and Min, Max defaults
        /// </summary>
        public NumericRange()
        {
            // The defaults leave the allowed range unbounded, from double.MinValue to
            // double.MaxValue.
            this.MatchType = NumericRangeType.Above;
            this.MinAllowed = double.MinValue;
            this.MaxAllowed = double.MaxValue;
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        /// <inheritdoc />
        public NumericRange(NumericRangeType type = NumericRangeType.Above, double min = double.MinValue, double max = double.MaxValue)
        {
            // With no arguments this behaves like the default constructor except for the
            // personalisation scope set below.
            this.MatchType = type;
            this.MinAllowed = min;
            this.MaxAllowed = max;

            // This overload scopes personalisation to the part and the single user, while the
            // parameterless one leaves the defaults.
            this.PersonalizationScope = new PersonalizationScopeDef
            {
                Scope = Personalization.PersonalizationScope.Part,
                UserScope = PersonalizationUserScope.User
            };
        }

        /// <inheritdoc />
        [DataMember]
        public PersonalizationArea Area
        {
            // Always DataFilters; the empty setter keeps the value fixed even when serializers
            // assign it.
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

        /// <summary>
        /// The minimum value this value can be
        /// </summary>
        [WritableValue]
        [DataMember]
        public double MinAllowed { get; set; }

        /// <summary>
        /// The maximum value this value can be
        /// </summary>
        [WritableValue]
        [DataMember]
        public double MaxAllowed { get; set; }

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

using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Value for when the filter is PickString
    /// </summary>
    [Writable]
    [DataContract]
    public class PickStringFilterValue : IDataFilterValue
    {
        /// <inheritdoc />
        public PickStringFilterValue()
        {
            // Value and Options stay null until they are set, by the creating filter or by
            // deserialisation.
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        /// <summary>
        /// Options available to pick from
        /// </summary>
        [WritableValue]
        [DataMember]
        public string[] Options { get; set; }

        /// <summary>
        /// Stored value
        /// </summary>
        [WritableValue]
        [DataMember]
        public string Value { get; set; }

        /// <inheritdoc />
        [DataMember]
        public PersonalizationArea Area
        {
            // Always DataFilters; the empty setter absorbs assignments from serializers.
            get => PersonalizationArea.DataFilters;
            internal set { }
        }

        /// <inheritdoc />
        [WritableValue]
        [DataMember]
        public PersonalizationScopeDef PersonalizationScope { get; set; }

        /// <inheritdoc />
        [WritableValue]
        [DataMember]
        public bool Stored { get; set; }
    }
}

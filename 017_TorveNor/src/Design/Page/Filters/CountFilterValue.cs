using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// A count a user can set on a page part, e.g. how many of the first items a chart shows
    /// ("Take First"); null shows all. It is kept as a personalization value of the part's
    /// configuration.
    /// </summary>
    [Writable]
    [DataContract]
    public class CountFilterValue : IDataFilterValue
    {
        public CountFilterValue()
        {
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        [DataMember]
        public PersonalizationArea Area
        {
            // A chart's own settings, not a filter of its data.
            get => PersonalizationArea.Configuration;
            internal set { }
        }

        /// <summary>
        /// The count; null (or less than 1) means no limit.
        /// </summary>
        [WritableValue]
        [DataMember]
        public int? Value { get; set; }

        /// <summary>
        /// Whether a limit is set.
        /// </summary>
        public bool HasLimit => Value.HasValue && Value.Value > 0;

        [PropertyHidden]
        [WritableValue]
        [DataMember]
        public PersonalizationScopeDef PersonalizationScope { get; set; }

        [WritableValue]
        [DataMember]
        public bool Stored { get; set; }

        public override string ToString()
        {
            return HasLimit ? Value.Value.ToString() : "All";
        }
    }
}

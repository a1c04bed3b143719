/*
 * Holds a string filter's search text and match type and is marked for configuration storage and
 * data-contract serialization. A new instance searches with Contains and gets a new
 * PersonalizationScopeDef. Area always reports DataFilters.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Stored value fo string filters
    /// </summary>
    [Writable]
    [DataContract]
    public class StringMatch : IDataFilterValue
    {
        /// <inheritdoc />
        public StringMatch()
        {
            // Any fresh match, including the fallback that StringDataFilter returns, uses Contains
            // until MatchType is set.
            this.MatchType = StringMatchType.Contains;
            this.PersonalizationScope = new PersonalizationScopeDef();
        }

        /// <summary>
        /// Type of match to do for the string
        /// </summary>
        [WritableValue]
        [DataMember]
        public StringMatchType MatchType { get; set; }

        /// <summary>
        /// The search
        /// </summary>
        [WritableValue]
        [DataMember]
        public string SearchString { get; set; }

        /// <inheritdoc />
        [DataMember]
        public PersonalizationArea Area
        {
            get => PersonalizationArea.DataFilters;
            // The setter discards its value, so a deserialized Area never changes what the getter
            // returns.
            internal set { }
        }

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

using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Value of a yes/no data filter: the user picks one of the options, which maps to a boolean
    /// match of the report filter ("Yes" is true, "No" is false, "Has Value"/"No Value" test for
    /// a value at all). IncludeNulls makes the filter work on nullable fields.
    /// </summary>
    [Writable]
    [DataContract]
    public class BooleanMatch : PickStringFilterValue
    {
        public const string YES = "Yes";
        public const string NO = "No";
        public const string HAS_VALUE = "Has Value";
        public const string NO_VALUE = "No Value";

        public BooleanMatch()
        {
            this.Options = new[] { YES, NO, HAS_VALUE, NO_VALUE };
            this.Value = YES;
        }

        public BooleanMatch(BooleanMatchType matchType) : this()
        {
            this.Value = GetText(matchType);
            this.IncludeNulls = matchType == BooleanMatchType.IsEmpty || matchType == BooleanMatchType.IsNotEmpty;
        }

        /// <summary>
        /// Whether the field may be empty, so the nullable filter is used.
        /// </summary>
        [WritableValue]
        [DataMember]
        public bool IncludeNulls { get; set; }

        /// <summary>
        /// The boolean match of the picked option; an unknown option matches true.
        /// </summary>
        public BooleanMatchType GetMatchType()
        {
            switch (this.Value)
            {
                case NO:
                    return BooleanMatchType.IsFalse;
                case HAS_VALUE:
                    return BooleanMatchType.IsNotEmpty;
                case NO_VALUE:
                    return BooleanMatchType.IsEmpty;
                default:
                    return BooleanMatchType.IsTrue;
            }
        }

        private static string GetText(BooleanMatchType matchType)
        {
            switch (matchType)
            {
                case BooleanMatchType.IsFalse:
                    return NO;
                case BooleanMatchType.IsNotEmpty:
                    return HAS_VALUE;
                case BooleanMatchType.IsEmpty:
                    return NO_VALUE;
                default:
                    return YES;
            }
        }
    }
}

/*
 * Editor attribute for the NumericFieldsFilterEditor, which edits a value with both a lower and an
 * upper bound.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    public class NumericFieldsFilterEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <inheritdoc />
        public NumericFieldsFilterEditorAttribute()
        : base(EDITOR_NAME, EDITOR_NAME)
        {
            
        }

        /// <inheritdoc />
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var dict = new Dictionary<string, object>();
            // Between is the only choice, matching NumericFields, whose MatchType starts as
            // Between and has a private setter.
            dict["Data"] = new[] { NumericRangeType.Between };
            
            return dict;
        }

        /// <summary>
        /// The editor name
        /// </summary>
        private static string EDITOR_NAME = "NumericFieldsFilterEditor";
    }
}

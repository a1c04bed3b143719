/*
 * Names the NumericFieldFilterEditor for both base-constructor arguments and passes it the match
 * types allowed for a single numeric value.
 */
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <inheritdoc />
    public class NumericFieldFilterEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <inheritdoc />
        public NumericFieldFilterEditorAttribute()
        : base(EDITOR_NAME, EDITOR_NAME)
        {

        }

        /// <inheritdoc />
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var dict = new Dictionary<string, object>();
            // The list goes under the "Data" key. Target and member are ignored, so every call
            // returns Above, Below and Equals in that order.
            dict["Data"] = new[] { NumericRangeType.Above, NumericRangeType.Below, NumericRangeType.Equals };

            return dict;
        }

        /// <summary>
        /// The editor name
        /// </summary>
        private static string EDITOR_NAME = "NumericFieldFilterEditor";
    }
}

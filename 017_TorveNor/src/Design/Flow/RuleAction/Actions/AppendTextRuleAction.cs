/*
 * Rule action that appends a configured text to a text value in the flow state. It reuses the base
 * change-mapping action for picking the anchor, mapping the value and writing it back. It
 * overrides only how the old and new values are combined, the value description, the display name
 * and which data may be picked.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.RuleAction.Actions
{
    [Writable]
    public class AppendTextRuleAction : BaseChangeMappingRuleAction
    {
        public override string Title
        {
            get { return "Append"; }
        }

        public override string Category
        {
            get { return "Modify Text"; }
        }

        public override string GetName(IRule rule)
        {
            if (AnchorData == null)
                return "[pick text]";

            return DataPath + " Append Text";
        }

        /// <summary>
        /// The old value comes first: old "Hello" and new " world" give "Hello world". A null
        /// argument is formatted as an empty string.
        /// </summary>
        public override object ProcessValue(object oldValue, object newValue)
        {
            string format = "{0}{1}";
            return string.Format(format, oldValue, newValue);
        }

        public override DataDescription CreateValueDataDescription()
        {
            return new DataDescription(typeof(System.String), "Text");
        }

        public override DataDescription[] GetDataDescriptionsToChange(IRule rule, string path)
        {

            // Only named, non-list descriptions can be picked, and null entries from the base
            // lookup are dropped.
            Func<DataDescription, bool> isValidData = data => data != null && !string.IsNullOrEmpty(data.Name) && data.IsList == false;
            return base.GetDataDescriptionsToChange(rule, path)
                .Where(dd => isValidData(dd))
                .ToArray();
        }

    }
}

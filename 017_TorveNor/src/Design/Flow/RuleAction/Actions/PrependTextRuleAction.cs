/*
 * Rule action that puts a configured text in front of a text value in the flow state, built on the
 * base change-mapping action. It differs from the append action only in the order in which its
 * ProcessValue joins the two strings.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.RuleAction.Actions
{
    [Writable]
    public class PrependTextRuleAction : BaseChangeMappingRuleAction
    {
        public override string Title
        {
            get { return "Prepend"; }
        }

        public override string Category
        {
            get { return "Modify Text"; }
        }

        public override string GetName(IRule rule)
        {
            if (AnchorData == null)
                return "[pick text]";

            return DataPath + " Prepend Text";
        }

        /// <summary>
        /// The new value comes first: old "world" and new "Hello " give "Hello world".
        /// </summary>
        public override object ProcessValue(object oldValue, object newValue)
        {
            string format = "{0}{1}";
            return string.Format(format, newValue, oldValue);
        }

        public override DataDescription CreateValueDataDescription()
        {
            return new DataDescription(typeof(System.String), "Text");
        }

        public override DataDescription[] GetDataDescriptionsToChange(IRule rule, string path)
        {

            // Null, unnamed and list descriptions are filtered out, leaving only single values as
            // targets.
            Func<DataDescription, bool> isValidData = data => data != null && !string.IsNullOrEmpty(data.Name) && data.IsList == false;
            return base.GetDataDescriptionsToChange(rule, path)
                .Where(dd => isValidData(dd))
                .ToArray();
        }

    }
}

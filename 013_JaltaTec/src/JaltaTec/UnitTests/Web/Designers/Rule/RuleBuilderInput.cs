/*
 * Plain holder for one rule-builder input, pairing a Type, a data label and a value.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    public class RuleBuilderInput
    {
        /// <summary>
        /// Leaves all three properties null until they are set.
        /// </summary>
        public RuleBuilderInput()
        {

        }

        public RuleBuilderInput(Type type, string dataLabel, object value)
        {
            Type = type;
            DataLabel = dataLabel;
            Value = value;
        }

        public Type Type { get; set; }
        public string DataLabel { get; set; }
        public object Value { get; set; }
    }
}

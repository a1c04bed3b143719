/*
 * Lists the truth table kinds, each carrying a Description attribute that gives its display text.
 */
using System;
using TorveNor.Utilities.Resources.EmbeddedLocalizableResources;
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    public enum TruthTableType
    {
        [Description("Data Return Rule (Single)")]
        DataReturnRule,
        [Description("Action Rule")]
        ActionRule,
        /// <summary>
        /// Declared last, so its implicit underlying value is 2.
        /// </summary>
        [Description("Data Return Rule (Multiple)")]
        MultipleDataRule
    };
}

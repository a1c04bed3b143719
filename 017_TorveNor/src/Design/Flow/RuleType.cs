/*
 * Rule kinds, each with a Description label; the first three are marked Obsolete, and the Multiple
 * kinds replace them.
 */
using System;
using TorveNor.Design.Flow;
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    public enum RuleType
    {
        [Obsolete("use one of the Multiple instead, left for custom rule behaviors")]
        [Description("Logical Rule")]
        LogicalRule,
        [Obsolete("use one of the Multiple instead, left for custom rule behaviors")]
        [Description("Data Return Rule (Single)")]
        DataReturnRule,
        [Obsolete("use one of the Multiple instead, left for custom rule behaviors")]
        [Description("Action Rule")]
        ActionRule,
        /// <summary>
        /// Members have no explicit values, so LogicalRule through ActionRule are 0 to 2 and
        /// MultipleDataRule is 3; keeping the obsolete members in place keeps these numbers.
        /// </summary>
        [Description("Data Return Rule (Multiple, Composite Type)")]
        MultipleDataRule,
        [Description("Data Return Rule (Multiple)")]
        MultipleDataRuleValueOutput,
        /// <summary>
        /// Decides which branch to take; a condition without a value reads as "[true]".
        /// </summary>
        [Description("Branch Rule")]
        BranchRule,
        [Description("Decision Table Rule")]
        DecisionTableRule,
    }
}

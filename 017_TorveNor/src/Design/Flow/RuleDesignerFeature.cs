using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Type of designer features for the given <seealso cref="Rule"/>, only used for rules, not matricies
    /// </summary>
    public enum RuleDesignerFeature
    {
        /// <summary>
        /// Only rules use these features; matrices use MatrixRuleDesignerFeature.
        /// </summary>
        Debug,
        ViewGroup,
        Integration,
        History,
        UndoRedoButtons,
        CreateCheckpoints,
        CustomActions,
        Mocks
    }
}

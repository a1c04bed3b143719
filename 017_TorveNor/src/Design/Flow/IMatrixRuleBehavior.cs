using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Interface for Design Pattern Behavior instances tied to MatrixRule types.
    /// </summary>
    public interface IMatrixRuleBehavior : IDesignerBehavior<MatrixRule>, IDesignerBehavior, IDeclaredDataBehavior<MatrixRule>, IAllowDesignPatternBehavior
    {
        /// <summary>
        /// Whether user can change this rule to a different Design Pattern. This is used in combination with <see cref="IAllowDesignPatternBehavior.AllowDesignPatternBehavior"/>.
        /// </summary>
        bool CanChangeBehavior { get; }
        /// <summary>
        /// Whether user can load a report to use as the data source for the Debugger (useful for rule/matrix behaviors that don't use inputs, like Counting Rules).
        /// </summary>
        bool CanLoadSampleSet { get; }

        /// <summary>
        /// Process the incoming input values for use in the rule.
        /// Note that this does not loop through every row, but rather processes the overall inputs before rows loop.
        /// </summary>
        void ProcessInputValues(MatrixRule matrix, FlowStateData data);

        /// <summary>
        /// Returns a boolean of whether users can actually edit this rules inputs through the InputMapping UI.
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        bool AllowUserToEditRuleInputs(MatrixRule matrix);
        /// <summary>
        /// Whether the designer lets the user change the output type of this matrix.
        /// </summary>
        bool AllowUserToChangeOutputType(MatrixRule matrix);
        /// <summary>
        /// Whether the designer lets the user switch this matrix to another rule type.
        /// </summary>
        bool AllowUserToChangeMatrixRuleType(MatrixRule matrix);

        /// <summary>
        /// Lists which designer tools are shown for matrices using this behavior.
        /// </summary>
        MatrixRuleDesignerFeature[] VisibleDesignerFeatures { get; }
        bool ShowOrder { get; }

        /// <summary>
        /// Returns behavior-specific validation issues for the matrix; an empty array means none.
        /// </summary>
        ValidationIssue[] RunValidation(MatrixRule matrix);
        /// <summary>
        /// Folder that holds unit tests for this matrix.
        /// </summary>
        string GetUnitTestFolderId(MatrixRule matrix);

    }

    /// <summary>
    /// Determines what UIs are displayed on the runtime when testing a Matrix Rule.
    /// </summary>
    public enum MatrixRuleDesignerFeature
    {
        Debug,
        UndoRedo,
        EntityActions,
        CreateCheckpoints,
        Integration
    }
}

/*
 * Supplies the default behavior for a matrix rule, where every member is virtual and gives
 * permissive defaults: users may edit inputs, output type and rule type, inputs and outputs pass
 * through unchanged, and validation is handed to ValidationEngine. Several members compare the
 * runtime type with DefaultMatrixRuleBehavior exactly, so a derived type that does not override
 * them gets a different name, category, description, display order and design-pattern setting.
 */
using System;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using NVelocity;

namespace TorveNor.Design.Flow
{
    public class DefaultMatrixRuleBehavior : IMatrixRuleBehavior
    {
        public const string NAME = "Matrix Rule";

        public virtual void OnBehaviorAssigned(MatrixRule matrix)
        {
        }

        /// <summary>
        /// A derived type gets its name from BehaviorHelper based on its own type rather than NAME.
        /// </summary>
        public virtual String Name => GetType() == typeof(DefaultMatrixRuleBehavior) ? NAME : BehaviorHelper.GetBehaviorNameFromType(GetType());

        public virtual String BaseEntityName => Name;

        public virtual bool IsUserSettable => true;

        public virtual bool CanChangeBehavior => true;

        public virtual bool CanLoadSampleSet => true;

        //Also used to determine select order for matrix rule behaviors
        public virtual int DisplayOrder => GetType() == typeof(DefaultMatrixRuleBehavior) ? 0 : 50;

        public virtual bool AllowUserToEditRuleInputs(MatrixRule matrix) => true;

        /// <summary>
        /// Inputs are returned as given, so by default the behavior adds, removes and changes no
        /// declared inputs.
        /// </summary>
        public virtual DataDescription[] ProcessInputDeclaration(MatrixRule matrix, DataDescription[] inputData)
        {
            return inputData;
        }

        public virtual void ProcessInputValues(MatrixRule matrix, FlowStateData data)
        {
        }

        public virtual bool AllowUserToChangeOutputType(MatrixRule matrix) => true;

        public virtual bool AllowUserToChangeMatrixRuleType(MatrixRule matrix) => true;

        /// <summary>
        /// Enum.GetValues yields every defined feature, so by default all designer features are
        /// visible.
        /// </summary>
        public virtual MatrixRuleDesignerFeature[] VisibleDesignerFeatures => ((MatrixRuleDesignerFeature[])Enum.GetValues(typeof(MatrixRuleDesignerFeature))).OfType<MatrixRuleDesignerFeature>().ToArray();

        public virtual bool ShowOrder => false;

        /// <summary>
        /// Validation runs the ValidationEngine rules against the rule object itself.
        /// </summary>
        public virtual ValidationIssue[] RunValidation(MatrixRule matrix) => ValidationEngine.RunRulesOnObject(matrix);

        public virtual string GetUnitTestFolderId(MatrixRule matrix)
        {
            return null;
        }

        public virtual string CreateGalleryImage => "behavior icons|matrix.svg";

        /// <summary>
        /// A derived type gets an empty category unless it overrides this.
        /// </summary>
        public virtual String Category => GetType() == typeof(DefaultMatrixRuleBehavior) ? NAME : "";

        public virtual string GetDescription()
        {
            return GetType() == typeof(DefaultMatrixRuleBehavior) ? "This rule is made up of conditions spanning across the top and left sides. Each row or column condition can have nested rules and the intersection of the conditions will produce the result." : "";
        }

        public virtual DataDescription[] GetDeclaredInputs(MatrixRule entity, DataDescription[] definedInputs)
        {
            return definedInputs;
        }

        public virtual OutcomeScenarioData[] GetDeclaredOutputs(MatrixRule entity, OutcomeScenarioData[] definedOutputs)
        {
            return definedOutputs;
        }

        /// <summary>
        /// Only the exact default type allows design patterns; a derived behavior returns false
        /// unless it overrides this.
        /// </summary>
        public virtual bool AllowDesignPattern => this.GetType() == typeof(DefaultMatrixRuleBehavior);
    }
}

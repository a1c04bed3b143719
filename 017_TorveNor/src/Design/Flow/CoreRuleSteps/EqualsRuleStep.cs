/*
 * A rule step that compares one mapped input, named "Value" and shaped like the anchor data, with
 * the anchor value. It returns whether they are equal, or the negation when TestType is
 * Inequality. InputData is derived from AnchorData, so an anchor change must also announce an
 * InputData change. DefaultInputs turns that single input into a constant mapping, and
 * GetExpression reads the constant back as expression text.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Linq;
using TorveNor.ProjectConversion;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public sealed class EqualsRuleStep : AbstractExternalDataRuleStep, IDefaultInputMappingStep, IExpressionProvider
    {
        public const string ANCHOR_DATA_NAME = "Anchor";

        private EqualsRuleStepTestType testType;

        public EqualsRuleStep()
        {
            this.VerbInfo = "is";
        }

        /// <summary>
        /// Property specifying if the rule is a "Not Equals" rule.
        /// </summary>
        [WritableValue]
        [PropertyHidden()]
        public EqualsRuleStepTestType TestType
        {
            get
            {
                return testType;
            }
            set
            {
                if (this.testType == value)
                    return;
                this.testType = value;
                OnPropertyChanged("TestType");

                // VerbInfo follows TestType: Equality reads "is" and any other value reads "is
                // not". The early return above skips this when the value is unchanged.
                this.VerbInfo = (this.TestType == EqualsRuleStepTestType.Equality) ? "is" : "is not";
            }
        }


        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            // InputData is computed from AnchorData, so listeners of InputData must be told as
            // well.
            OnPropertyChanged("InputData");
        }

        #region RuleStep Members

        public override DataDescription[] InputData
        {
            get
            {
                if (AnchorData == null)
                    return new DataDescription[0];
                // The clone keeps the anchor's description but is renamed to "Value", the name
                // that Run, GetValueInfo and GetExpression look up.
                DataDescription result = AnchorData.CloneData();
                result.Name = "Value";
                return new DataDescription[]{ result };

            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            return GetValueInfo((mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == "Value"));
        }

        public override bool Run(RuleStepExecutionData data)
        {
            object value = data.GetData<object>("Value");
            
            // With no anchor set, the anchor value is read under the fixed name Anchor.
            object anchor = data.GetData<object>(AnchorData == null ? ANCHOR_DATA_NAME : AnchorData.Name);

            bool isEqual = object.Equals(value, anchor);
            // The array helper runs only when plain Equals fails and both sides are arrays, so
            // mismatches that are not arrays stay false.
            if (!isEqual && value is Array && anchor is Array)
                isEqual = ArrayUtilities.AreArraysEqualWithSorting((Array)value, (Array)anchor, true, true);

            if (TestType == EqualsRuleStepTestType.Inequality)
                return !isEqual;
            else
                return isEqual;
        }

        public string GetExpression(RuleStep step)
        {
            string expression = DmnConversion.GetDmnExpressionText(TruthTableHelper.GetRuleStepConstantValue(step, "Value"));
            return (expression ?? "").Trim();
        }

        #endregion

        #region IDefaultInputMapping Members

        public IInputMapping[] DefaultInputs
        {
            get
            {
                DataDescription value = InputData.FirstOrDefault();
                if (value == null)
                    return new IInputMapping[0];
                // The single default mapping is a constant named after the one input, carrying its
                // type name and list flag. With no anchor, InputData is empty and no defaults are
                // offered.
                return new IInputMapping[] { new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping(value.Name, value.Type?.GetTypeName(), value.IsList, null, true, false) };
            }
        }

        #endregion
    }
}

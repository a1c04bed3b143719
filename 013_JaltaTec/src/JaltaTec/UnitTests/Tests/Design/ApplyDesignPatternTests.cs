/*
 * Checks that applying a design pattern to an element registration, and then removing it, changes
 * its pattern id, behavior type, inputs and outcomes as expected. Each test creates a registration
 * through ElementRegistrationAssertion.CreateAssertAndDelete, then applies and unapplies the
 * pattern inside its callback, asserting after each step with the private helpers. Two tests loop
 * over the keys of DesignPatternUtils.ApplyBehaviors: one works through a MappingContext and one
 * through the registration id. Other tests cover a rule table, a flow with its own inputs and end
 * step outputs, and a behavior that forbids patterns.
 */
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using Decisions.UnitTests.Tests.Design;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design
{
    /// <summary>
    /// Groups these tests under the design pattern and configuration storage categories. Every
    /// public method is a test case.
    /// </summary>
    [FrameworkUnitTestCategory("Design Pattern", "Configuration Storage")]
    public class ApplyDesignPatternTests : IUnitTest
    {

        /// <summary>
        /// Inputs an entity must declare once PatternId has been applied. AssertEntityHasPattern
        /// compares them with the processed declared input data of any entity that provides inputs.
        /// </summary>
        private static readonly DataDescription[] patternInputs=new DataDescription[]
        {
                new DataDescription(typeof(string),"a"),
                new DataDescription(typeof(bool),"b"),
                new DataDescription(typeof(decimal),"c"),
                new DataDescription(typeof(string),"l",true)
        };

        /// <summary>
        /// Outputs that every outcome of a Rule or Flow must carry once PatternId has been applied.
        /// AssertOutcomes checks them.
        /// </summary>
        private static readonly DataDescription[] patternOutputs = new DataDescription[]
{
                new DataDescription(typeof(string),"str"),
                new DataDescription(typeof(DateTime),"dateTimeList",true),
                new DataDescription(typeof(Account),"account")
};

        /// <summary>
        /// Shared by every registration these tests create, except the one in
        /// DesignPatternIsNotAllowed, which uses its own folder.
        /// </summary>
        const string FolderId = "f894c325-a25f-11ea-b130-9078415702bb";
        /// <summary>
        /// Pattern applied in every test. The expectations in patternInputs and patternOutputs
        /// describe what applying it produces.
        /// </summary>
        const string PatternId = "b948d9c4-88fe-4566-aaad-08dd39235e21";


        public void Apply_UnApply_Pattern_via_MappingContext()
        {

            // Runs one create, apply, unapply and delete cycle for each element type that has an
            // apply behavior. Each registration gets its own name, built from the element type.
            foreach (var elType in DesignPatternUtils.ApplyBehaviors.Keys)
            {
                // SystemRegistration is left out of this loop.
                if (elType == ElementType.SystemRegistration)
                {
                    continue;
                }
                var assertInfo = new ElementRegistrationAssertInfo()
                {
                    FolderId = FolderId,
                    Name = $"Test-ApplyDesignPatternTo{elType}-InSession",
                    ElementTypes = new[] { elType },
                };
                // Delegates creation and deletion of the registration to CreateAssertAndDelete, so
                // the lambda only holds the apply and unapply checks.
                ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, reg =>
                 {
                     // Every call below works on this one context, so each GetObject call sees the
                     // state left by the apply or unapply before it.
                     MappingContext context = MappingContext.CreateFromRegistration(reg);

                     CommonDesignerService.Instance.ApplyDesignPattern(UserContextHolder.GetCurrent(), context, PatternId);

                     AssertEntityHasPattern(context.GetObject<IDesignPatternEntity>(false), PatternId, elType);

                     // Applying through the designer service must leave the designer in a changed
                     // state.
                     FrameworkUnitTestAssertion.Assert(context.GetObject<IDesignerTrackChange>(false).IsChanged(), "Designer should be marked as changed, ElementType: " + elType.ToString());

                     CommonDesignerService.Instance.UnApplyDesignPattern(UserContextHolder.GetCurrent(), context);
                     AssertEntityHasNoPattern(context.GetObject<IDesignPatternEntity>(false), elType);

                     // Unapplying must also leave the designer marked as changed.
                     FrameworkUnitTestAssertion.Assert(context.GetObject<IDesignerTrackChange>(false).IsChanged(), "Designer should be marked as changed, ElementType: " + elType.ToString());


                 });
            }
        }

        /// <summary>
        /// Same cycle as the MappingContext test, but driven by registration id through
        /// DesignPatternService. The assertions also check the BehaviorType name stored on the
        /// registration.
        /// </summary>
        public void Apply_UnApply_Pattern_via_ElementRegistration()
        {
            foreach (var elType in DesignPatternUtils.ApplyBehaviors.Keys)
            {
                if (elType == ElementType.SystemRegistration)
                {
                    continue;
                }
                var assertInfo = new ElementRegistrationAssertInfo()
                {
                    FolderId = FolderId,
                    Name = $"Test-ApplyDesignPatternTo{elType}",
                    ElementTypes = new[] { elType },
                };
                ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, reg =>
                {
                     DesignPatternService.Instance.ApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId, PatternId);

                     // After applying, the registration's BehaviorType must hold the full name of
                     // the apply behavior mapped to this element type.
                     FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.ApplyBehaviors[elType].FullName,
                         "BehaviorType is wrong on registration, ElementType: " + elType.ToString());
          
                     AssertEntityHasPattern(reg.GetObject<IDesignPatternEntity>(true), PatternId, elType);
     
                     DesignPatternService.Instance.UnApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);
         
                     // After unapplying, BehaviorType must match the full name of the type that
                     // UnApplyBehaviors maps to this element type.
                     FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.UnApplyBehaviors[elType].FullName,
                         "BehaviorType has to be set back to Default, ElementType: " + elType.ToString());

                     AssertEntityHasNoPattern(reg.GetObject<IDesignPatternEntity>(true),  elType);
                 });
            }
        }

        /// <summary>
        /// Runs the registration-id cycle for RuleTable on its own.
        /// </summary>
        public void Apply_UnApply_Pattern_on_RuleTable()
        {
            var elType = ElementType.RuleTable;
            var assertInfo = new ElementRegistrationAssertInfo()
            {
                FolderId = FolderId,
                Name = $"Test-ApplyDesignPatternTo{elType}",
                ElementTypes = new[] { elType },
            };
            ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, reg =>
            {
                DesignPatternService.Instance.ApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId, PatternId);

                FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.ApplyBehaviors[elType].FullName,
                    "BehaviorType is wrong on registration, ElementType: " + elType.ToString());

                AssertEntityHasPattern(reg.GetObject<IDesignPatternEntity>(true), PatternId, elType);

                DesignPatternService.Instance.UnApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);

                FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.UnApplyBehaviors[elType].FullName,
                    "BehaviorType has to be set back to Default, ElementType: " + elType.ToString());

                AssertEntityHasNoPattern(reg.GetObject<IDesignPatternEntity>(true), elType);
            });
        }

        /// <summary>
        /// Gives a flow its own inputs and end step outputs first. It then checks that applying and
        /// unapplying the pattern restores both.
        /// </summary>
        public void ApplyUnApplyPatternOnFlow()
        {
            var elementTYpe = ElementType.Flow;
            // The end step's input definitions are the flow's outputs. Here they are "Full Name"
            // and "Age".
            EndStepDataDescription[] flowOutputs = new[]
            {
                new EndStepDataDescription(){ Name = "Full Name", Type = new QuameVex(typeof(string))},
                new EndStepDataDescription(){ Name = "Age", Type = new QuameVex(typeof(int))}
            };
            DataDescription[] flowInputs = new[]
       {
                new DataDescription(typeof(string), "test1" ),
                new DataDescription(typeof(int),"test2")
            };
            var assertInfo = new ElementRegistrationAssertInfo()
            {
                FolderId = FolderId,
                Name = $"Test-ApplyDesignPatternTo{elementTYpe}",
                ElementTypes = new[] { elementTYpe },
            };
            ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, reg =>
            {

                var flow = reg.GetObject<Flow>(true);
                flow.InputData = flowInputs;
                // Takes the first EndStep and replaces its input definitions with flowOutputs.
                var endStep = flow.GetStepsOfType(typeof(EndStep)).First();
                ((EndStep)endStep.WrappedStep).InputDataDefinitions = flowOutputs;

                // Saves the edited flow so the registration holds these inputs and outputs before
                // the pattern is applied.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), reg, WritableHelper.Write(flow));
                // Confirms the saved flow reads back with the expected end step data. This
                // baseline is compared again after unapplying.
                ewf(reg.ComponentRegistrationId, flowOutputs);


                DesignPatternService.Instance.ApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId, PatternId);

                FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.ApplyBehaviors[elementTYpe].FullName,
                    $"BehaviorType is wrong on registration, ElementType: {elementTYpe}");

                AssertEntityHasPattern(reg.GetObject<IDesignPatternEntity>(true), PatternId, elementTYpe);

                DesignPatternService.Instance.UnApplyDesignPattern(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);

                FrameworkUnitTestAssertion.AssertEqual(reg.BehaviorType, DesignPatternUtils.UnApplyBehaviors[elementTYpe].FullName,
                    "BehaviorType has to be set back to Default, ElementType: " + elementTYpe.ToString());

                // Passing flowInputs makes the helper check that unapplying restored the flow's
                // original declared inputs.
                AssertEntityHasNoPattern(reg.GetObject<IDesignPatternEntity>(true), elementTYpe, flowInputs);
                // Unapplying must also bring back the original end step outputs.
                ewf(reg.ComponentRegistrationId, flowOutputs);
            });
        }

        /// <summary>
        /// Asserts four things for an entity with a pattern applied: the pattern id matches, the
        /// inputs equal patternInputs when the entity provides inputs, the behavior type is the
        /// mapped apply behavior, and the outcomes match.
        /// </summary>
        private void AssertEntityHasPattern(IDesignPatternEntity entity, string patternId, ElementType elementType)
        {
           
                FrameworkUnitTestAssertion.AssertEqual(entity.GetDesignPatternId(), patternId, $"PatternId is wrong, ElementType: {elementType}");

                if (entity is IInputDataProvider inputProvider)
                {
                    // Compares the processed declared input data here, while
                    // AssertEntityHasNoPattern compares GetDeclaredInputData.
                    DataDescriptionAssert.AssertEqualTo(inputProvider.GetProcessedDeclaredInputData(), patternInputs, $"InputData is different than the pattern input data, ElementType: {elementType}");
                }

                FrameworkUnitTestAssertion.AssertEqual(GetBehaviorType(entity), DesignPatternUtils.ApplyBehaviors[elementType]);

                AssertOutcomes(entity);

            
        }
       
        /// <summary>
        /// Asserts that the pattern id is null and the behavior type is the mapped unapply
        /// behavior. Inputs are checked only when expectedInputs is given. A null expectedInputs,
        /// the default, skips the input check.
        /// </summary>
        private void AssertEntityHasNoPattern(IDesignPatternEntity entity,  ElementType elementType, DataDescription[] expectedInputs = null)
        {

                FrameworkUnitTestAssertion.AssertIsNull(entity.GetDesignPatternId(), $"PatternId has to be null, ElementType: {elementType}");


                FrameworkUnitTestAssertion.AssertEqual(GetBehaviorType(entity), DesignPatternUtils.UnApplyBehaviors[elementType]);


                if (expectedInputs != null)
                {
                    var inputData = (entity as IInputDataProvider)?.GetDeclaredInputData();

                    // The failure message lists expected and actual input names joined by commas.
                    DataDescriptionAssert.AssertEqualTo(inputData, expectedInputs,
                        "Input Data is not matched expected: " + string.Join<string>(',', expectedInputs.Select<DataDescription, string>(s => s.Name))
                        + " but getting: " + string.Join<string>(',', inputData.Select<DataDescription, string>(s => s.Name)) + ", ElementType: " + elementType.ToString());
                }
        }
        /// <summary>
        /// Reads the runtime behavior type from the entity.
        /// </summary>
        private Type GetBehaviorType(IDesignPatternEntity entity)
        {
            switch (entity)
            {
                case Rule rule:
                    return rule.GetRuleBehavior().GetType();
                case Flow flow:
                    return flow.GetFlowBehavior().GetType();
                case MatrixRule matrixRule:
                    return matrixRule.GetBehavior().GetType();
                // Form surfaces throw, so any element type whose entity is a FormSurface fails
                // when this helper is called.
                case TorveNor.ComponentData.FormSurface form:
                    throw new NotImplementedException("skip Form for now as behavior type is not refreshed on registration");
                default:
                    // Any entity that is not a Rule, Flow, MatrixRule or FormSurface also throws.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Checks outcomes according to the entity kind. Entities that do not produce data throw.
        /// </summary>
        private void AssertOutcomes(IDesignPatternEntity entity)
        {
            if(entity is not IDataProducer producer)
            {
                throw new NotImplementedException();
            }
            var outcomes = producer.OutcomeScenarios;
            // Every outcome of a Rule or Flow must exit through OUTCOME_NAME and carry exactly
            // patternOutputs. The name comparison ignores case because both sides are lowercased.
            if (entity is Rule||entity is Flow)
            {
                foreach (var outcome in outcomes)
                {
                    FrameworkUnitTestAssertion.AssertEqual(outcome.ExitPointName.ToLower(), TorveNor.Design.Flow.DefinedFlowBehavior.OUTCOME_NAME.ToLower());
                    DataDescriptionAssert.AssertEqualTo(outcome.OutputData, patternOutputs);
                }
            }
            else if(entity is MatrixRule matrixRule)
            {
                // For a MatrixRule, only the first output of the first outcome is checked. Its
                // type and IsList must match the rule's OutputType and OutputArray. No other
                // outcome or output is checked.
                var outcome = outcomes[0].OutputData[0];
                FrameworkUnitTestAssertion.AssertEqual(outcomes[0].ExitPointName.ToLower(), TorveNor.Design.Flow.DefinedFlowBehavior.OUTCOME_NAME.ToLower());
                FrameworkUnitTestAssertion.AssertEqual(matrixRule.OutputType, outcome.Type);
                FrameworkUnitTestAssertion.AssertEqual(matrixRule.OutputArray, outcome.IsList);

            }


        }

        /// <summary>
        /// Fetches the registration again by id and reads its flow. It asserts that the first
        /// EndStep's input data equals endStepOutputs, each converted with ToDataDescription.
        /// Fetching again means the check reads the stored flow rather than an object already held
        /// in memory.
        /// </summary>
        internal static void ewf(string flowId, EndStepDataDescription[] endStepOutputs)
        {
            var reg = ElementRegistrationUtils.Fetch(flowId, false, false);
            var flow = reg.GetObject<TorveNor.Design.Flow.Flow>(true);
            var endStep = flow.GetStepsOfType(typeof(TorveNor.Design.Flow.StepImplementations.EndStep)).First();
            var expectedOutputs = endStepOutputs.Select(item => item.ToDataDescription());
            DataDescriptionAssert.AssertEqualTo(endStep.InputData, expectedOutputs);
        }

        /// <summary>
        /// Uses a flow registration whose behavior is NotAllowedPatternBehavior. Both the entity
        /// check and the service must refuse the pattern.
        /// </summary>
        public void DesignPatternIsNotAllowed()
        {
            var assertInfo = new ElementRegistrationAssertInfo
            {
                Name = "DoNotAllowDesignPattern",
                ElementTypes = new[] { ElementType.Flow },
                FolderId = "b46c3c3f-71cb-11ea-b11a-9078415702be",
                BehaviorTypeName = typeof(NotAllowedPatternBehavior).FullName
            };
            ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, reg =>
            {
                // The comparison with false also fails when GetObject returns null, because false
                // == null is false.
                FrameworkUnitTestAssertion.Assert(false == reg.GetObject<IDesignPatternEntity>(true)?.CanApplyDesignPattern(), "Design Pattern should not be allowed by behavior");

                // AssertAlways is reached only when ApplyDesignPattern does not throw. A
                // BusinessRuleException whose message contains the text in the filter is the
                // expected path. Any other exception is not caught.
                try
                {
                    CommonDesignerService.Instance.ApplyDesignPattern(UserContextHolder.GetCurrent(), MappingContext.CreateFromRegistration(reg), PatternId);
                    FrameworkUnitTestAssertion.AssertAlways("The exception that pattern is not allowed expected here");
                }
                catch (BusinessRuleException exc) when (exc.Message.Contains("Design Pattern is not allowed by current behavior"))
                {
                    //this is expected
                }
            });
        }

    }


    /// <summary>
    /// Flow behavior used by DesignPatternIsNotAllowed to refuse design patterns.
    /// </summary>
    public class NotAllowedPatternBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Returning false is what makes CanApplyDesignPattern report false and the designer
        /// service reject the pattern in that test.
        /// </summary>
        public override bool AllowDesignPattern { get { return false; } }

        public override string Category => "Unit Tests";
    }
}

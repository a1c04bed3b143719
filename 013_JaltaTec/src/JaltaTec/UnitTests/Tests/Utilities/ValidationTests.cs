using System;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    /// <summary>
    /// ValidationTests is for testing the validation engine and rules.
    /// </summary>
    public class ValidationTests : IUnitTest
    {
        /// <summary>
        /// Tests to see what happens when a user tries to just set a name.
        /// </summary>
        public void TestForValidationPerson()
        {
            // The manual rule in ValidationPerson always returns one issue, so exactly one is
            // expected.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(new ValidationPerson());
            FrameworkUnitTestAssertion.Assert(issues.Length == 1, "Fail. Expected Length = 1'. Received Length: {0}", issues.Length);
        }  //TestForValidationPerson

        public void TestForNoValidationRulePerson()
        {
            // GetValidationIssues returns null here. The engine must treat that as no issues
            // rather than fail.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(new NoValidationRulePerson());
            FrameworkUnitTestAssertion.Assert(issues.Length == 0, "Fail. Expected Length = 0'. Received Length: {0}", issues.Length);
        } //TestForNoValidationRulePerson()

        public void TestForValidateEmptyReturnPerson()
        {
            // An empty array must also yield zero issues.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(new ValidateEmptyReturnPerson());
            FrameworkUnitTestAssertion.Assert(issues.Length == 0, "Fail. Expected Length = 0'. Received Length: {0}", issues.Length);
        }  //TestForValidateEmptyReturnPerson()


        /// <summary>
        /// ValidationPersonByAttributes has no rule attributes, so even a null Name gives no
        /// issues.
        /// </summary>
        public void TestAttributeValidationEmptyData()
        {
            ValidationPersonByAttributes validationPerson = new ValidationPersonByAttributes();
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(validationPerson);
            FrameworkUnitTestAssertion.Assert(issues.Length == 0, "Fail. Expected Length = 0'. Received Length: {0}", issues.Length);
        }


        /// <summary>
        /// Tests to see what happens when a user tries to just set a name and still have the class validate.
        /// </summary>
        public void TestAttributeValidationPassingName()
        {
            ValidationPersonByAttributes validationPerson = new ValidationPersonByAttributes();
            validationPerson.Name = "cjoe";
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(validationPerson);
            FrameworkUnitTestAssertion.Assert(issues.Length == 0, "Fail. Expected Length = 0'. Received Length: {0}", issues.Length);
        }  //TestAttributeValidationPassingName


        /// <summary>
        /// The base class contributes no issues, so the single issue comes from the class's own
        /// GetValidationIssues.
        /// </summary>
        public void TestMixedValidation()
        {
            WithOtherRule withOtherRule = new WithOtherRule();
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(withOtherRule);
            FrameworkUnitTestAssertion.Assert(issues.Length == 1, "Fail. Expected Length = 1'. Received Length: {0}", issues.Length);
        } //TestMixedValidation

        /// <summary>
        /// Tests for a common problem that was found with 
        /// a NotImplementedException and a validation issue.
        /// </summary>
        public void TestErrorReturnedFromAttributeValidation()
        {
            // ErrorRule throws on every call, yet zero issues are expected. An exception from an
            // attribute rule is not reported as an issue.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(new ValidationPersonByAttributesWithError());
            FrameworkUnitTestAssertion.Assert(issues.Length == 0, "Fail. Expected Length = 0'. Received Length: {0}", issues.Length);
        }

        /// <summary>
        /// Tests for a common problem that was found with 
        /// a NotImplementedException and a validation issue.
        /// </summary>
        public void TestErrorReturnedFromNativeValidation()
        {
            // An exception thrown from GetValidationIssues, by contrast, is expected to surface as
            // exactly one issue.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(new ValidationPersonWithError());
            FrameworkUnitTestAssertion.Assert(issues.Length == 1, "Fail. Expected Length = 1'. Received Length: {0}", issues.Length);
        }



    }  //ValidationTests


    public class ValidationPerson : IValidationSource
    {

        /// <summary>
        /// This is how you write a manual validation rule.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            // Only the issue count is checked, so the message text does not matter to the tests.
            return new ValidationIssue[] { new ValidationIssue(this, "cool") };
        }
    }

    /// <summary>
    /// This is used for testing to make sure objects don't
    /// explode in the event they don't have a RunRules or Rule Attribute defined.
    /// </summary>
    public class NoValidationRulePerson : IValidationSource
    {

        /// <summary>
        /// This is how you write a manual validation rule.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            return null;
        }
    }

    /// <summary>
    /// This is used for testing to make sure objects don't
    /// explode in the event they don't have a RunRules or Rule Attribute defined.
    /// </summary>
    public class ValidateEmptyReturnPerson : IValidationSource
    {

        /// <summary>
        /// This is how you write a manual validation rule.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[] { };
        }
    }

    /// <summary>
    /// Class to test some validation attributes.
    /// </summary>
    public class ValidationPersonByAttributes
    {
        #region Private Fields

        private String name;

        #endregion

        #region Public 

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion Public Properties
    }

    /// <summary>
    /// This object has other rules defined and attached to it.
    /// It validates by always failing.
    /// </summary>
    public class WithOtherRule : ValidationPersonByAttributes, IValidationSource
    {

        public ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[] { new ValidationIssue(this, "cool") };
        }
    }  //WithOtherRule

    /// <summary>
    /// Puts ErrorRule on Name, so a failing attribute rule can be compared with a failing
    /// GetValidationIssues.
    /// </summary>
    public class ValidationPersonByAttributesWithError
    {

        #region Private Fields

        /// <summary>
        /// This is a rule that throws a NotImplementedException.
        /// We're testing to see what happens when we hit that rule.
        /// </summary>
        public class ErrorRule : RuleAttribute
        {
            #region Public Methods

            public override ValidationIssue[] RunRule(String name, Object owningObject, Object value)
            {
                throw new NotImplementedException();
            }

            #endregion Public Methods
        }

        private String name;

        #endregion

        #region Public 

        [ErrorRule]
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion Public Properties
    }

    public class ValidationPersonWithError : IValidationSource
    {

        #region IValidationSource Members

        /// <summary>
        /// This native validation rule will throw an exception.
        /// </summary>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues()
        {
            throw new Exception("test");
        }

        #endregion
    }

}

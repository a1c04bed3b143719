/*
 * Checks by reflection that a type with the given full name can be found and has a public method
 * of the given name; it never invokes that method.
 */
using System;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    [FrameworkUnitTestCategory("Rule Core")]
    public class GeneratedRuleService : IUnitTest
    {
        public void TestRuleThroughService()
        {
            #region Find type
            Type serviceClass = TypeUtilities.FindTypeByFullName("Decisions.API.APIService", true);
            FrameworkUnitTestAssertion.AssertNotNull(serviceClass, "Could not find type");
            #endregion
            #region Get methodInfo
            // GetMethod with only a name searches public members and throws
            // AmbiguousMatchException if the name is overloaded, so an overload would end the test
            // before the null assertion.
            MethodInfo method = serviceClass.GetMethod("EvaluateRulewithService");
            FrameworkUnitTestAssertion.AssertNotNull(method, "Could not find method");
            #endregion
        }
    }
}

/*
 * Checks that a context holds exactly one dynamic object entry for each declared input of an
 * element registration. It loads the context by id and takes its first owned
 * DynamicObjectContextProvider. Then it matches the registration's processed declared inputs
 * against the provider's target data by name.
 */
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design
{
    public static class SampleDataAssertion
    {
        public static void AssertContextHasRegistrationInputData(string contextId, ElementRegistration elReg)
        {
            var context = ContextProviderRegistration.Get(contextId, true, true, false);

            // Casting a null FirstOrDefault result yields null, so a missing provider is reported
            // by the AssertNotNull below instead of by a cast exception.
            var dynamicObjectContext = (DynamicObjectContextProvider) context
                .OwnedContexts.FirstOrDefault(it => it is DynamicObjectContextProvider);
            FrameworkUnitTestAssertion.AssertNotNull(dynamicObjectContext, "Cannot find DynamicObjectContextProvider");
            var dynamicObjectContextData = dynamicObjectContext.Target.Data;

            var inputData = elReg
                .GetObject<IInputDataProvider>(true)
                .GetProcessedDeclaredInputData();

            foreach (DataDescription dataDescription in inputData)
            {
                var inputDataContextObject = dynamicObjectContextData
                    .Where(it => it.Name == dataDescription.Name);

                // Requiring exactly one match fails both when the input is missing and when two
                // entries share its name.
                FrameworkUnitTestAssertion.Assert(inputDataContextObject.Count() == 1,
                    "Expected one input " + dataDescription.Name + " in context");
            }
        }
    }
}

/*
 * Checks that sample contexts opened for a flow carry the input data its registration provides,
 * both when adding a new sample and when editing a stored one. Each test fetches the registration
 * by id, builds a MappingContext from it and registers a context through SampleService under the
 * current user. It then hands the returned context id and the registration to SampleDataAssertion
 * for the comparison.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow;

[FrameworkUnitTestCategory("Flows")]
public class FlowSampleTest : IUnitTest
{
    private const string TEST_FLOW_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "bf65bb5e-2d73-11eb-a464-3c58c293eedb";
    private const string TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "37144ea6-5c06-4206-b8f4-42017e2647d1";
    
    public void ContextToAddSampleShouldHaveInputDataFromBehavior()
    {
        var registration = new ORM<ElementRegistration>().Fetch(TEST_FLOW_WITH_INPUT_DATA_FROM_BEHAVIOR_ID, false, false);
        var userContext = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent();
        var mappingContext = MappingContext.CreateFromRegistration(registration);
        // Adding passes null where editing passes the id of a stored sample.
        var contextId = SampleService.Instance.RegisterContextToAddSample(userContext, mappingContext, null);
        SampleDataAssertion.AssertContextHasRegistrationInputData(contextId, registration);
    }
    
    
    public void ContextToEditSampleShouldHaveInputDataFromBehavior()
    {
        var registration = new ORM<ElementRegistration>().Fetch(TEST_FLOW_WITH_INPUT_DATA_FROM_BEHAVIOR_ID, false, false);
        var userContext = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent();
        var mappingContext = MappingContext.CreateFromRegistration(registration);
        // Editing opens the sample named by the constant, so that sample must already exist for
        // this flow.
        var contextId = SampleService.Instance.RegisterContextToEditSample(userContext, mappingContext, TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID);
        SampleDataAssertion.AssertContextHasRegistrationInputData(contextId, registration);
    }
}

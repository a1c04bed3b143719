/*
 * Integration tests for FlowEngine.LoadFlowByID, each setting FlowLoadParameters flags and
 * checking the result. The flags covered are throwing or returning null for a missing id,
 * returning the flow held by an open edit session, serving from cache, and creating a new flow for
 * an empty configuration. Tests that open an edit session on TestFlowId cancel it in a finally
 * block. That way the session does not outlive the test, whether it passes or fails.
 */
namespace Decisions.UnitTests.Tests.Design
{
    using System;
    using System.Linq;

    using JaltaTec.UnitTests.Tests.Design.Flow;

    using TorveNor;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Service;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;

    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public class FlowLoadTests : IUnitTest
    {
        #region Constants

        /// <summary>
        /// Id of a stored flow that the edit-session, cache and configuration tests load.
        /// </summary>
        private const string TestFlowId = "03054393-dc6a-11ea-b141-9078415702be";
        /// <summary>
        /// Folder used as EntityFolderID for the element registrations stored by the configuration
        /// tests.
        /// </summary>
        private const string TestFolderId = "99f95bbf-3ffe-11e4-bee4-902b3460db21";
        /// <summary>
        /// An id that does not match any flow, used by the not-found tests.
        /// </summary>
        private const string NotExistingFlowID = "NOT_EXISTING_FLOW_ID";
        #endregion

        /// <summary>
        /// Passes only when LoadFlowByID throws and the caught exception is a
        /// BusinessRuleException. The catch takes every Exception, so any other type fails the type
        /// check.
        /// </summary>
        public void ShouldThrowErrorIfFlowNotFound()
        {
            try
            {
                // Only the id is set, so every other flag keeps its default from
                // FlowLoadParameters.
                Flow flow = FlowEngine.LoadFlowByID(new FlowLoadParameters(NotExistingFlowID));
                FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e is BusinessRuleException,
                    $"{e.GetType()} was thrown, expected: {typeof(BusinessRuleException)}");
            }
        }

        public void ShouldReturnNullIfFlowNotFound()
        {
            try
            {
                // All four flags are off, so a missing id should give null rather than an
                // exception, a cached flow, a session flow or a new flow.
                var flowLoadParameters = new FlowLoadParameters(NotExistingFlowID)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = false,
                    ReturnIamEditing = false,
                    ThrowErrorIfNotFound = false
                };
                var flow = FlowEngine.LoadFlowByID(flowLoadParameters);
                FrameworkUnitTestAssertion.AssertIsNull(flow, "Method should return NULL");
            }
            catch
            {
                // Any exception from the load with ThrowErrorIfNotFound false counts as a failure.
                FrameworkUnitTestAssertion.AssertAlways("Error should NOT be thrown");
            }
        }

        public void ShouldReturnIamEditing()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Opens an edit session on the stored flow so that a session copy exists for the load
            // to find.
            string editSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);
            try
            {
                // The session's flow instance, used as the expected result when ReturnIamEditing
                // is true.
                Flow flowInEditSession = FlowEditService.GetFlowFromSession(editSessionId);
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = false,
                    ReturnIamEditing = true
                };
                var flow = FlowEngine.LoadFlowByID(flowLoadParameters);
                FrameworkUnitTestAssertion.AssertEqual(flow, flowInEditSession, "Returned flow should be from session");
            }
            finally
            {
                // Cancelling in finally releases the edit session even when the assertion fails.
                FlowEditService.Instance.CancelFlowEdit(userContext, editSessionId);
            }
        }

        public void ShouldNotReturnIamEditing()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string editSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);
            try
            {
                Flow flowInEditSession = FlowEditService.GetFlowFromSession(editSessionId);
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = false,
                    ReturnIamEditing = false
                };
                var flow = FlowEngine.LoadFlowByID(flowLoadParameters);
                // The same open session exists, but with ReturnIamEditing false the loaded flow
                // must differ from the session's flow under !=.
                FrameworkUnitTestAssertion.Assert(flow != flowInEditSession, "Returned flow should not be from session");
            }
            finally
            {
                FlowEditService.Instance.CancelFlowEdit(userContext, editSessionId);
            }
        }

        public void ShouldReturnCached()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string editSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);
            try
            {
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = true
                };
                var flowLoadCached = FlowEngine.LoadFlowByID(flowLoadParameters);

                // The first cached result is changed here. If the second load returns the same
                // cached object, it carries this change and compares equal.
                flowLoadCached.InputData = Array.Empty<DataDescription>();

                // Same parameters, so UseCached is still true.
                var flowLoadCached2 = FlowEngine.LoadFlowByID(flowLoadParameters);

                FrameworkUnitTestAssertion.AssertEqual(flowLoadCached2, flowLoadCached, "Returned flow should be from cache");
            }
            finally
            {
                FlowEditService.Instance.CancelFlowEdit(userContext, editSessionId);
            }
        }

        public void ShouldNotReturnCached()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string editSessionId = FlowAssertion.OpenFlowEditSession(userContext, TestFlowId);
            try
            {
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = true
                };
                var flowLoadCached = FlowEngine.LoadFlowByID(flowLoadParameters);

                // The with-expression copies the parameters, changing only UseCached and keeping
                // ReturnNewOnEmptyConfiguration false. This means FlowLoadParameters is a record
                // or a struct.
                flowLoadParameters = flowLoadParameters with { UseCached = false };
                var flowLoadNotCached = FlowEngine.LoadFlowByID(flowLoadParameters);

                // A load that bypasses the cache must not give back the cached result.
                FrameworkUnitTestAssertion.Assert(flowLoadNotCached != flowLoadCached, "Returned flow should NOT be from cache");
            }
            finally
            {
                FlowEditService.Instance.CancelFlowEdit(userContext, editSessionId);
            }
        }
        public void ShouldReturnNewOnEmptyConfiguration()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // A fresh GUID gives each run a new registration id.
            string testID = Guid.NewGuid().ToString();
            var elementRegistration = new ElementRegistration
            {
                ComponentRegistrationId = testID,
                ElementAttribute = new[] { ElementType.Flow },
                EntityFolderID = TestFolderId,
                Name = "TestFlow"
            };
            // The registration is stored before the load and is not removed afterward.
            elementRegistration.Store();
            try
            {

                // ReturnNewOnEmptyConfiguration true asks LoadFlowByID for a flow even when no
                // configuration data exists.
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = true,
                    UseCached = false,
                };
                var flow = FlowEngine.LoadFlowByID(flowLoadParameters);
                FrameworkUnitTestAssertion.AssertNotNull(flow, "ConfigurationData NOT created");
            }
            catch
            {
                FrameworkUnitTestAssertion.AssertAlways("ConfigurationData NOT created");
            }
        }
        public void ShouldNotReturnNewOnEmptyConfiguration()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string testID = Guid.NewGuid().ToString();
            var elementRegistration = new ElementRegistration
            {
                ComponentRegistrationId = testID,
                ElementAttribute = new[] { ElementType.Flow },
                EntityFolderID = TestFolderId,
                Name = "TestFlow"
            };
            elementRegistration.Store();
            // Set only if LoadFlowByID returns without throwing. The empty catch swallows every
            // exception, so a throw leaves this false and the test passes.
            bool loaded = false;
            try
            {
                var flowLoadParameters = new FlowLoadParameters(TestFlowId)
                {
                    ReturnNewOnEmptyConfiguration = true,
                    UseCached = false,
                };

                var flow = FlowEngine.LoadFlowByID(flowLoadParameters);
                loaded = true;

            }
            catch { }
            // The test fails only when the load completed normally.
            if (loaded)
            {
                FrameworkUnitTestAssertion.AssertAlways("ConfigurationData should NOT be created");
            }

        }


    }
}

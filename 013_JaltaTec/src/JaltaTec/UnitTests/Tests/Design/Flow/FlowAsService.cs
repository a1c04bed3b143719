/*
 * Tests flows run as services and flows opened in the editor. TestFlowThroughService posts a JSON
 * body to the flow's API address and checks the HTTP status. GenerateServiceWithSystemInNamespace
 * builds a two-step flow in memory, stores its serialized form in configuration storage, then
 * opens and saves it through the edit service, deleting the stored element afterwards.
 * OpeningExistingFlowsTest opens every stored flow as the root user and uses the class-level log
 * to record which flow is being opened.
 */
using System;
using System.Net.Http;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public class FlowAsService : IUnitTest
    {

        /// <summary>
        /// Sends one request carrying the flow id and Action=api in the query string and
        /// credentials plus a string field in the JSON body; passes only on a 2xx status.
        /// </summary>
        public void TestFlowThroughService()
        {
            string flowId = "6040b4f3-4afa-11e4-bee5-902b3460db21";
            string baseUrl = Helpers.GetBaseUrl();

            var client = new HttpClient() { };
            var content = new StringContent(@"{
                ""userid"": ""admin@company.example"",
                ""password"": ""YOUR_PASSWORD"",
                ""outputtype"": ""Json"",
                ""a"": ""StringValue""
            }");
            var response = client.PostAsync(baseUrl + "/Primary/?FlowId=" + flowId + "&Action=api", content);
            // PostAsync returns a Task, so Wait blocks until the response arrives; a transport
            // failure then surfaces as an AggregateException rather than a failed assertion.
            response.Wait();
            var result = response.Result;
            FrameworkUnitTestAssertion.Assert(result.IsSuccessStatusCode, "Service call resulted in error {0}.", result.StatusCode);
        }

        /// <summary>
        /// Builds the smallest complete flow: a start step whose "Done" outcome leads to an end
        /// step with the same outcome name.
        /// </summary>
        public void GenerateServiceWithSystemInNamespace()
        {
            TorveNor.Design.Flow.Flow flow = new TorveNor.Design.Flow.Flow("Test Flow");
            flow.Id = SequentialGuid.NewGuid().ToString();

            FlowStep step1 = new FlowStep(new StartStep());
            FlowStep step2 = new FlowStep(new EndStep() { OutcomeName = "Done" });
            
            flow.AddStep(step1);
            flow.AddStep(step2);
            flow.AddStepConnection(step1, "Done", 0, step2, 0);

            // With GenerateService set, saving the flow must produce a service named "System", the
            // case the failure message below ties to a bad namespace.
            flow.GeneratedServiceName = "System";
            flow.GenerateService = true;
            flow.GeneratedServiceMethodName = "Whatever";

            DynamicORM orm = new DynamicORM();
            SystemUserContext sysContext = new SystemUserContext();
            // The system context is registered only for the using block, so every storage and edit
            // call inside runs under it.
            using (UserContextHolder.Register(sysContext))
            {
                // The configuration entry is created first to get an element id; the ORM then
                // writes the serialized flow graph into that registration so the edit service can
                // load it by flow.Id.
                string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(sysContext, flow.Id, "COMPONENTS FOLDER", flow.Name);

                ElementRegistration elementRegistration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
                elementRegistration.SetData(ObjectGraphSerializer.Serialize(flow));
                orm.Store(elementRegistration);

                // Any exception from opening or saving is turned into a test failure with its
                // details, and the finally block deletes the registration so the test flow is not
                // left in storage either way.
                try
                {
                    FlowEditSession editSession = FlowEditService.Instance.OpenFlowForEditing(sysContext, flow.Id);
                    FlowEditService.Instance.SaveFlow(sysContext, editSession.FlowSessionId);
                }
                catch (Exception e)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Error during dynamic compliation probably because of bad namespace {0}", e.ToString());
                }
                finally
                {
                    orm.Delete(elementRegistration);
                }
            }
        }

        public void RunFlowAsServiceWithoutSecurityRights()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void RunFlowAsServiceWithInvalidSession()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void PassRESTParametersToService()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void PassInvalidXMLParametersToService()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void CallAsRestServiceWithRestTurnedOff()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void CallInvalidServiceAsRest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }    

        public void AddressRESTServiceAsPath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void AddressRESTServiceAsPathParameter()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void CanSetupFlowAlias()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        public void CanStartFlowThroughAlais()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("k");
        }

        // Doing a very basic test of opening (and checking a few things of) all existing flows
        // checking to see if there are any major errors thrown during opening
        Log log = new Log(typeof(FlowAsService));
        /// <summary>
        /// Only exceptions count here: the session's validation issues, step display data,
        /// annotations and connection data are each fetched and discarded.
        /// </summary>
        public void OpeningExistingFlowsTest()
        {
            AbstractUserContext uc = UserContextHolder.GetRootUserContext();

            var flows = ConfigurationStorageService.Instance.FindConfigurations(uc, new [] {ElementType.Flow});
            // The count is logged only when at least one flow was found.
            if (ArrayUtilities.IsNotEmpty(flows))
            {
                log.Info("Testing {0} entities of type {1}", flows.Length, ElementType.Flow);
            }
            foreach (ElementRegistration reg in flows)
            {
                try
                {
                    log.Info(@"Opening Flow. Name = """ + reg.Name + @""" """ + reg.ComponentRegistrationId + @""" ");
                    FlowEditSession session = FlowEditService.Instance.OpenFlowForEditing(uc, reg.ComponentRegistrationId);
                    FlowEditService.Instance.GetValidationIssues(uc, session.FlowSessionId);
                    FlowEditService.Instance.GetStepDisplayData(uc, session.FlowSessionId);
                    FlowEditService.Instance.GetAnnotations(uc, session.FlowSessionId);
                    FlowEditService.Instance.GetStepConnectionData(uc, session.FlowSessionId);
                }
                catch (Exception e)
                {
                    // A failure names the flow's entity and folder so the broken flow can be found
                    // among many.
                    FrameworkUnitTestAssertion.AssertAlways("Error while testing flow {0} in folder {1}. Exception {2}", reg.EntityName, reg.FolderFullPath, e);
                }
            }
        }
    }
}

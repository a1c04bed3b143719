/*
 * Builds a stored flow that uses PostToFlowBehavior, calls its portal URL over HTTP and checks the
 * returned body. CreatePostToFlowFlow creates a flow in configuration storage and deserializes its
 * graph. It then declares the end step's outputs, binds each output to a constant, wires the start
 * step to the end step, serializes the graph back and saves it. Each test passes the returned
 * registration id to a delete in its finally block. With ResultsAsJSON off, the tests expect only
 * the first declared output's raw value; with it on, they expect a JSON object holding every
 * output in declaration order.
 */
using JaltaTec.UnitTests.Tests.Design.Flow;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using JaltaTec.UnitTests.Tests.Services;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Logging;
using EndStepDataDescription = TorveNor.Design.Flow.EndStepDataDescription;
using Exception = System.Exception;
using AbstractUserContext = TorveNor.ServiceLayer.Utilities.AbstractUserContext;
using UserContextHolder = TorveNor.ServiceLayer.Utilities.UserContextHolder;
using ConfigurationStorageService = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Net;
using TorveNor;

namespace JaltaTec.UnitTests.Tests.Design.FlowBehaviorTests {
    [FrameworkUnitTestCategory(new string[] { "Flows (No Leasing)", "Flows" } )]
    public class PostToFlowBehaviorTests : IUnitTest {
        // Passing null outcome data gives one string output, "out1", with the constant "TEST
        // RESULT", so the body must equal exactly that.
        public void TestMultiOutcomesGivesFirstRaw() {
            string Flow_ID = null;
            try {
                Flow_ID = CreatePostToFlowFlow("TF1", null, false);
                string result = RunPostToFlowAndGetResult("/Primary/PostDataToFlow/My%20Apps/TF1");
                FrameworkUnitTestAssertion.AssertStringNotEmpty(result, "POST should have returned result.");
                FrameworkUnitTestAssertion.Assert( result.Equals("TEST RESULT"), "POST should have returned result." );     
            } finally {
                // Cleanup runs even when an assertion throws; if creation itself failed, Flow_ID
                // is still null and nothing is deleted.
                if (!string.IsNullOrEmpty( Flow_ID ) ) ConfigurationStorageService.Instance.Delete( new TorveNor.ServiceLayer.Utilities.SystemUserContext(), Flow_ID );
            }     
        }

        // Two outputs with JSON off: the body must be only the first output's value, so the text
        // of "b2" must not appear anywhere.
        public void TestMultiOutcomesGivesONLYFirstRaw() {
            string Flow_ID = null;
            try {
                Flow_ID = CreatePostToFlowFlow("TF2", new[] {
                    new DataPair("a1", "TEST RESULT"),
                    new DataPair("b2", "anything should not show up")
                } , false);
                string result = RunPostToFlowAndGetResult("/Primary/PostDataToFlow/My%20Apps/TF2");
                FrameworkUnitTestAssertion.AssertStringNotEmpty(result, "POST should have returned result.");
                FrameworkUnitTestAssertion.Assert(result.Equals("TEST RESULT"), "POST should have returned result.");
            }
            finally {
                if (!string.IsNullOrEmpty(Flow_ID)) ConfigurationStorageService.Instance.Delete(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), Flow_ID);
            }
        }
        // JSON on with two string outputs: the expected body lists keys in the order they were
        // declared, "a1" then "b2", with no whitespace.
        public void TestBasicJSON() {
            string Flow_ID = null;
            try {
                Flow_ID = CreatePostToFlowFlow("TF3", new[] {
                    new DataPair("a1", "TEST RESULT"),
                    new DataPair("b2", "anything should not show up")
                }, true );
                string result = RunPostToFlowAndGetResult("/Primary/PostDataToFlow/My%20Apps/TF3");
                FrameworkUnitTestAssertion.AssertStringNotEmpty(result, "POST should have returned result.");
                FrameworkUnitTestAssertion.Assert(result.Equals("{\"a1\":\"TEST RESULT\",\"b2\":\"anything should not show up\"}"), 
                    "POST returned unexepected result: {0}", 
                    result );
            }
            finally {
                if (!string.IsNullOrEmpty(Flow_ID)) ConfigurationStorageService.Instance.Delete(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), Flow_ID);
            }

        }

        // The second output is an Account object, so the test checks only the prefix up to "b2":
        // and that the nested property appears, leaving the rest of the object's layout unchecked.
        public void TestJSONwithObjectResult() {
            string Flow_ID = null;
            try {
                Flow_ID = CreatePostToFlowFlow("TF4", new[] {
                    new DataPair("a1", "TEST RESULT"),
                    new DataPair("b2", new Account() { EmailAddress="unittest@mail.example" } )
                }, true);
                string result = RunPostToFlowAndGetResult("/Primary/PostDataToFlow/My%20Apps/TF4");
                FrameworkUnitTestAssertion.AssertStringNotEmpty(result, "POST should have returned result.");
                FrameworkUnitTestAssertion.Assert(result.StartsWith("{\"a1\":\"TEST RESULT\",\"b2\":"),
                    "POST Result started wrong: {0}", result);
                FrameworkUnitTestAssertion.Assert(result.Contains("\"EmailAddress\":\"unittest@mail.example\""),
                    "POST Result doesn't have composite type");
            }
            finally {
                if (!string.IsNullOrEmpty(Flow_ID)) ConfigurationStorageService.Instance.Delete(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), Flow_ID);
            }
        }

        // The URL is the settings base URL with flowUri appended and no separator added, so
        // flowUri carries its own leading slash. DownloadString returns the whole response body
        // and throws WebException on an error status.
        private string RunPostToFlowAndGetResult(string flowUri) {
            string requestUri = string.Format("{0}{1}", TorveNor.ServiceLayer.Settings.GetSettings().PortalBaseUrl, flowUri);
            using ( WebClient webClient = new WebClient()) {
                return webClient.DownloadString(requestUri);
            }
        }

        // Returns the ComponentRegistrationId of the saved element, which the caller must delete.
        // A null outcomeData selects the single default output.
        internal string CreatePostToFlowFlow(string flowName, DataPair[] outcomeData, bool useJSONSetting) {
            AbstractUserContext systemUserContext = new TorveNor.ServiceLayer.Utilities.SystemUserContext();
            var source_id = ConfigurationStorageService.Instance.CreateFlow(systemUserContext, "MY__DESIGNS__FOLDER__ID", flowName );
            var source_element = ConfigurationStorageService.Instance.GetByID(systemUserContext, source_id);
            // The graph is edited on a deserialized object, so no change reaches storage until
            // SetData writes the serialized graph back before Save.
            TorveNor.Design.Flow.Flow source_flow = (TorveNor.Design.Flow.Flow) ObjectGraphSerializer.Deserialize(source_element.GetData(false) );
            source_flow.SetFlowBehaviorType(typeof(PostToFlowBehavior));
            // Indexing [0] throws if the created flow has no StartStep, or on the next line no
            // EndStep.
            var start_step = source_flow.GetStepsOfType(typeof(StartStep))[0];
            var end_step = source_flow.GetStepsOfType(typeof(EndStep))[0];
            if (outcomeData == null) {
                // Output definitions go on the wrapped EndStep, while input mappings are added to
                // the outer step that wraps it.
                EndStep EndWrapStep = (EndStep)end_step.WrappedStep;
                EndWrapStep.InputDataDefinitions = new EndStepDataDescription[1] {
                    new EndStepDataDescription() {
                        Name = "out1",
                        CanBeNull = false,
                        IsArray = false,
                        Type = (QuameVex)typeof(string)
                    }
                };
                end_step.AddInputMapping(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping("out1", typeof(string).FullName, false, "TEST RESULT", true, false));
            }
            else {
                // Each declared type is the runtime type of OutputValue, so a null OutputValue
                // throws NullReferenceException at GetType.
                List<EndStepDataDescription> outcomeList = new List<EndStepDataDescription>();
                foreach( DataPair dpair in outcomeData ) {
                    outcomeList.Add( new EndStepDataDescription() {
                        Name = dpair.Name,
                        CanBeNull = false,
                        IsArray = false,
                        Type = (QuameVex)dpair.OutputValue.GetType()
                    } );
                }
                ((EndStep)end_step.WrappedStep).InputDataDefinitions = outcomeList.ToArray();
                // One constant mapping per pair, keyed by the same name as its definition, so each
                // declared output receives its value.
                foreach( DataPair dpair in outcomeData ) {
                    end_step.AddInputMapping(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping(dpair.Name, dpair.OutputValue.GetType().FullName, false, dpair.OutputValue, true, false));
                }
            }

            // Without this connection from the start step's "done" outcome, a run would never
            // reach the end step and its outputs.
            source_flow.AddStepConnection(start_step, "done", 0, end_step, 0, new StepConnectionWaypoint[] { } );

            source_element.ElementAttribute = new ElementType[] { ElementType.Flow };
            source_element.SetData(ObjectGraphSerializer.Serialize(source_flow));
            // BehaviorType repeats the behavior set on the graph. The casts below throw
            // InvalidCastException unless ExtensionData is a PostToFlowExtensionData; they set
            // UseFlowAsAccountID and ResultsAsJSON, the switch the tests vary.
            source_element.BehaviorType = typeof(PostToFlowBehavior).FullName;
            ((PostToFlowExtensionData)source_element.ExtensionData).UseFlowAsAccountID = "ADMINISTRATOR ACCOUNT";
            ((PostToFlowExtensionData)source_element.ExtensionData).ResultsAsJSON = useJSONSetting;
            ConfigurationStorageService.Instance.Save(systemUserContext, source_element);
            return source_element.ComponentRegistrationId;
        }
    }
}

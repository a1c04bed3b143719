/*
 * Checks that a flow is read again after it is saved, rather than served as an old copy. Three
 * tests create a throwaway flow in the 'Unit Tests' folder and load it once with no inputs. Each
 * then adds a string input named 'test input' through a second edit session on another thread and
 * loads the flow again through the registration object, FlowEngine.GetFlow or
 * FlowEngine.LoadFlowByID. Each expects the new input and deletes the flow in finally. The fourth
 * test runs an existing flow in chained queued thread jobs, changes one constant in its stored
 * graph between two runs, and expects a different TESTVAL token.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using System.Web;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    using Flow = TorveNor.Design.Flow.Flow;

    /// <summary>
    /// The tests keep no fields of their own; each uses this.userContext from AuthenticatedTest,
    /// and the first three build and delete their own flow.
    /// </summary>
    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public sealed class FlowCacheTests : AuthenticatedTest
    {
        public FlowCacheTests() : base(true)
        {
        }

        /// <summary>
        /// Loads the same flow through its ElementRegistration twice: once after an empty save, and
        /// once after another thread has added an input. Checks that the second
        /// CreateObject&lt;Flow&gt; result shows that input.
        /// </summary>
        public void TestFlowElementRegistrationCache()
        {
            // The test flow is created inside this folder, so the folder must exist in the test
            // data; its FolderID is used right after the check.
            Folder folder = FolderService.Instance.GetFolderByPath(this.userContext, "Unit Tests");
            if (folder == null)
            {
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");
            }
            // A new sequential GUID becomes the flow id, so each run gets a fresh flow; the
            // returned id is used by every later call and by the delete in finally.
            string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(this.userContext, SequentialGuid.NewGuid().ToString(), folder.FolderID, "Cached Flow Test");
            try
            {
                // Opening and saving once with no changes gives a stored flow with no inputs,
                // which the two checks below require.
                var session = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                FlowEditService.Instance.SaveFlow(this.userContext, session.FlowSessionId);
                var registration = ConfigurationStorageService.GetInternal(this.userContext, flowId, false);
                if (!ArrayUtilities.IsEmpty(registration.Inputs))
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect initial flow inputs");
                }
                Flow flow = registration.CreateObject<Flow>();
                if (flow == null || ArrayUtilities.IsNotEmpty(flow.InputData))
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect initial flow inputs or initial flow not created");
                }

                // The edit is made on a different thread and in a second edit session, while the
                // reads below stay on this thread, so a save made elsewhere has to reach this
                // thread's loads.
                UnitTestThreadHelper.RunInThread(this.userContext, () =>
                {
                    var session2 = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                    FlowStep startStep = flow.Steps.FirstOrDefault(s => s.Step.GetType() == typeof(StartStep));
                    DataDescription testinput = new DataDescription(typeof(string), "test input");
                    // Adds one input of type string named 'test input'; the checks below compare
                    // against exactly this name and typeof(string).ToString(), which is
                    // "System.String".
                    FlowAssertion.AddInputDataViaDesigner(session2.FlowSessionId, new[] { testinput }, true);
                    FlowEditService.Instance.SaveFlow(this.userContext, session2.FlowSessionId);
                });

                // Re-read after the save. The registration must now hold exactly one input, for
                // example Length 1 with Name 'test input'; an empty array, two inputs or another
                // type fails the check.
                var updatedRegistration = ConfigurationStorageService.GetInternal(this.userContext, flowId, false);
                if (ArrayUtilities.IsEmpty(updatedRegistration.Inputs) ||
                    updatedRegistration.InputData.Length != 1 ||
                    updatedRegistration.InputData[0].Name != "test input" ||
                    updatedRegistration.InputData[0].Type.Descriptor != typeof(string).ToString()
                    )
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect test flow inputs");
                }
                // CreateObject is called on the registration read before the edit, not on
                // updatedRegistration, so this check passes only if that earlier object yields a
                // Flow with the new input.
                flow = registration.CreateObject<Flow>();
                if (flow == null || ArrayUtilities.IsEmpty(flow.InputData) ||
                    flow.InputData.Length != 1 ||
                    flow.InputData[0].Name != "test input" ||
                    flow.InputData[0].Type.Descriptor != typeof(string).ToString()
                    )
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect test flow inputs or test flow not created");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including one from a null flow or
                // registration, is reported as a failed assertion with the full exception text
                // instead of leaving the test.
                FrameworkUnitTestAssertion.AssertAlways("Error running test: {0}", ex.ToString());
            }
            finally
            {
                // Runs whether the checks pass or fail, so each run removes its throwaway flow
                // from storage.
                ConfigurationStorageService.Instance.Delete(this.userContext, flowId);
            }
        }
        /// <summary>
        /// Same scenario as the registration test, but both reads go through FlowEngine.GetFlow, so
        /// this checks that this engine call returns the edited flow after another thread saved it.
        /// </summary>
        public void TestFlowEngineCacheA()
        {
            Folder folder = FolderService.Instance.GetFolderByPath(this.userContext, "Unit Tests");
            if (folder == null)
            {
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");
            }
            string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(this.userContext, SequentialGuid.NewGuid().ToString(), folder.FolderID, "Cached Flow Test");
            try
            {
                var session = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                FlowEditService.Instance.SaveFlow(this.userContext, session.FlowSessionId);
                Flow flow = FlowEngine.GetFlow(flowId);
                if (flow == null || ArrayUtilities.IsNotEmpty(flow.InputData))
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect initial flow inputs or initial flow not created");
                }

                UnitTestThreadHelper.RunInThread(this.userContext, () =>
                {
                    var session2 = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                    FlowStep startStep = flow.Steps.FirstOrDefault(s => s.Step.GetType() == typeof(StartStep));
                    DataDescription testinput = new DataDescription(typeof(string), "test input");
                    FlowAssertion.AddInputDataViaDesigner(session2.FlowSessionId, new[] { testinput }, true);
                    FlowEditService.Instance.SaveFlow(this.userContext, session2.FlowSessionId);
                });

                // The second load also runs on another thread and assigns the captured local flow,
                // which is the value the check below examines.
                UnitTestThreadHelper.RunInThread(this.userContext, () =>
                {
                    flow = FlowEngine.GetFlow(flowId);
                });

                if (flow == null || ArrayUtilities.IsEmpty(flow.InputData) ||
                    flow.InputData.Length != 1 ||
                    flow.InputData[0].Name != "test input" ||
                    flow.InputData[0].Type.Descriptor != typeof(string).ToString()
                    )
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect test flow inputs or test flow not created");
                }
            }
            catch(Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways("Error running test: {0}", ex.ToString());
            }
            finally
            {
                ConfigurationStorageService.Instance.Delete(this.userContext, flowId);
            }
        }
        /// <summary>
        /// Repeats the engine test through FlowEngine.LoadFlowByID with the same flag arguments for
        /// both loads, so the results before and after differ only by the save in between.
        /// </summary>
        public void TestFlowEngineCacheB()
        {
            Folder folder = FolderService.Instance.GetFolderByPath(this.userContext, "Unit Tests");
            if (folder == null)
            {
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");
            }
            string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(this.userContext, SequentialGuid.NewGuid().ToString(), folder.FolderID, "Cached Flow Test");
            try
            {
                var session = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                FlowEditService.Instance.SaveFlow(this.userContext, session.FlowSessionId);
                
                Flow flow = FlowEngine.LoadFlowByID(flowId, true, true, false);
                
                if (flow == null || ArrayUtilities.IsNotEmpty(flow.InputData))
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect initial flow inputs or initial flow not created");
                }

                UnitTestThreadHelper.RunInThread(this.userContext, () =>
                {
                    var session2 = FlowEditService.Instance.OpenFlowForEditing(this.userContext, flowId);
                    FlowStep startStep = flow.Steps.FirstOrDefault(s => s.Step.GetType() == typeof(StartStep));
                    DataDescription testinput = new DataDescription(typeof(string), "test input");
                    FlowAssertion.AddInputDataViaDesigner(session2.FlowSessionId, new[] { testinput }, true);
                    FlowEditService.Instance.SaveFlow(this.userContext, session2.FlowSessionId);
                });

                UnitTestThreadHelper.RunInThread(this.userContext, () =>
                {
                    flow = FlowEngine.LoadFlowByID(flowId, true, true, false);
                });

                if (flow == null || ArrayUtilities.IsEmpty(flow.InputData) ||
                    flow.InputData.Length != 1 ||
                    flow.InputData[0].Name != "test input" ||
                    flow.InputData[0].Type.Descriptor != typeof(string).ToString()
                    )
                {
                    FrameworkUnitTestAssertion.AssertAlways("Incorrect test flow inputs or test flow not created");
                }
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways("Error running test: {0}", ex.ToString());
            }
            finally
            {
                ConfigurationStorageService.Instance.Delete(this.userContext, flowId);
            }
        }

        /// <summary>
        /// Runs an existing stored flow, edits one constant in its saved graph, runs it again and
        /// compares the TESTVAL token left by each run. All of this work happens inside queued
        /// thread jobs rather than on the test thread.
        /// </summary>
        public void TestFlowCachingRunningInThreadJobs()
        {
            // Fixed id of a flow expected in the test data; the edit below requires it to contain
            // an InvokeMethodStep whose 'value' input is a constant mapping.
            string flowId = "ec5d306b-6fe7-11e4-bef1-902b3460db21";
            // Captured once here; each job sets it at its start and clears it in its finally, so
            // every job works under the test's context and leaves its queue thread without it.
            var context = UnitTestController.GetTestContext();

            // Written by the first and third jobs and read by the polling loop below; null means
            // that run has not yet stored a value.
            string currentToken = null;
            string secondToken = null;

            // Each job queues the next one only after its own work, so the first run, the edit and
            // the second run happen in that order on "testqueue".
            TorveNor.ThreadJobService.AddToQueue(DateTime.Now, new TorveNor.DefaultThreadJob(() =>
            {
                UnitTestController.SetTestContext(context);
                try
                {
                    //first run
                    var flow = FlowEngine.GetFlow(flowId);
                    FlowEngine.Start(flow, new FlowStateData());
                    currentToken = UnitTestController.GetTokenValue("TESTVAL");
                }
                finally
                {
                    UnitTestController.SetTestContext(null);
                }
                TorveNor.ThreadJobService.AddToQueue(DateTime.Now, new TorveNor.DefaultThreadJob(() =>
                {
                    UnitTestController.SetTestContext(context);
                    try
                    {
                        //change a value in the flow
                        var reg = new ORM<ElementRegistration>().Fetch(flowId, false, false);
                        // Read a copy of the flow graph that can be changed and written back.
                        var flow = WritableHelper.Read<Flow>(reg.GetData(false));

                        // steps[0] and the 'value' lookup rely on the flow shape described for
                        // flowId. If either is missing, this job throws and the third job is never
                        // queued, so secondToken stays null and the wait below times out.
                        var steps = flow.GetStepsOfType(typeof(InvokeMethodStep));
                        var inputMapping = steps[0].InputMapping.FirstOrDefault(m => m.InputDataName == "value") as ConstantInputMapping; ;
                        // A fresh GUID string makes the new constant differ from the one the first
                        // run used.
                        inputMapping.Value = Guid.NewGuid().ToString();
                        // The rewritten graph from WritableHelper.Write is saved under
                        // SystemUserContext, so later loads from storage see the new constant.
                        TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), reg, WritableHelper.Write(flow));

                        TorveNor.ThreadJobService.AddToQueue(DateTime.Now, new TorveNor.DefaultThreadJob(() =>
                        {
                            UnitTestController.SetTestContext(context);
                            try
                            {
                                //run it a second time
                                var flow = FlowEngine.GetFlow(flowId);
                                FlowEngine.Start(flow, new FlowStateData());
                                secondToken = UnitTestController.GetTokenValue("TESTVAL");
                            }
                            finally
                            {
                                UnitTestController.SetTestContext(null);
                            }

                        }), "testqueue");
                    }
                    finally
                    {
                        UnitTestController.SetTestContext(null);
                    }
                }), "testqueue");

            }), "testqueue");
            
            // Polls for the second token. i counts from 0 and the loop breaks once i reaches 31,
            // so it makes at most 31 sleeps of 100 ms, about 3.1 seconds, before giving up.
            var i = 0;
            while (secondToken == null)
            {
                if (i > 30) { break; }
                System.Threading.Thread.Sleep(100);
                i++;
            }
            // If the wait timed out, the second assertion fails. The third assertion requires the
            // rerun to give a different token, which shows the changed constant was used rather
            // than an earlier copy of the flow.
            FrameworkUnitTestAssertion.Assert(currentToken != null, "first token should exist");
            FrameworkUnitTestAssertion.Assert(secondToken != null, "second token should exist");
            FrameworkUnitTestAssertion.Assert(secondToken != currentToken, "first and second tokens should be different");
        }
    }
}

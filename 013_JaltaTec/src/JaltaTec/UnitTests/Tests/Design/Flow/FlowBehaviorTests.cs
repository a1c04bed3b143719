/*
 * Exercises flow behavior types against the configuration storage and flow edit services,
 * reporting through framework unit test assertions. Each test creates a flow, persists it, changes
 * or validates it, then reads the stored or session copy back and checks its end steps or a token
 * value. Anything it created is removed in a finally block. The tests share no fields; each runs
 * under the current user context or a newly registered system user context. The two sub-dialog
 * tests build flows from a template with SubDialogDataFlowBehaviour and expect the end steps named
 * ChangeData and Cancel to be present after validation or saving.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.Flow {
    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public class FlowBehaviorTests : IUnitTest {
        /// <summary>
        /// Builds a two-step flow in memory and stores it, then switches its behavior to
        /// EvaluateRuleFlowBehavior and saves it again. It reads the flow back and checks that
        /// every end step's first input is a Boolean named Result. The end step was given only the
        /// outcome "Done", so that input is expected to come from the behavior change.
        /// </summary>
        public void EvaluateRuleBehavior() {
            TorveNor.Design.Flow.Flow myFlow = new TorveNor.Design.Flow.Flow("Test Flow");
            // The id is set before storage so that CreateFlowWithId registers the flow under this
            // same id.
            myFlow.Id = SequentialGuid.NewGuid().ToString();
            FlowStep startStep = new FlowStep(new StartStep());
            FlowStep endStep = new FlowStep(new EndStep { OutcomeName = "Done" });

            myFlow.AddStep(startStep);
            myFlow.AddStep(endStep);
            // Links the start step's "Done" output to the end step.
            myFlow.AddStepConnection(startStep, "Done", 0, endStep, 0);
            myFlow.GenerateService = false;
            DynamicORM orm = new DynamicORM();
            SystemUserContext systemUserContext = new SystemUserContext();
            // Registering the system context makes UserContextHolder.GetCurrent() return it inside
            // this block, which the later GetInternal calls rely on.
            using (UserContextHolder.Register(systemUserContext)) {
                // create the flow
                string flowName = ConfigurationStorageService.Instance.CreateFlowWithId(
                    systemUserContext,
                    myFlow.Id,
                    "COMPONENTS FOLDER",
                    myFlow.Name);
                // Save the flow design
                ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), flowName, false, false);

                // The newly created registration holds no design yet; the serialized in-memory
                // flow is written into it and stored so the next fetch finds configuration data.
                registration.SetData(ObjectGraphSerializer.Serialize(myFlow));
                orm.Store(registration);
                try {
                    // apply set flow behavior
                    ElementRegistration ter = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowName, false);
                    // If the registration is missing or has no data, the behavior change is
                    // skipped and only the verification below runs.
                    if (ter != null && ter.HasConfiguratonData) {
                        TorveNor.Design.Flow.Flow flowDesign = ObjectGraphSerializer.Deserialize<TorveNor.Design.Flow.Flow>(ter.GetData(false), ReferenceUpdatePolicy.NoUpdate);
                        if (flowDesign == null) throw new Exception("Deserialization returned a null object.");
                        flowDesign.SetFlowBehaviorType(typeof(EvaluateRuleFlowBehavior));

                        byte[] newConfigData = ObjectGraphSerializer.Serialize(flowDesign);
                        // Saves through the service rather than the ORM, so the stored copy
                        // carries the new behavior type.
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(systemUserContext, ter, newConfigData);
                    }
                    // verify
                    ElementRegistration fetchedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowName, false);
                    TorveNor.Design.Flow.Flow flow = ObjectGraphSerializer.Deserialize<TorveNor.Design.Flow.Flow>(fetchedRegistration.GetData(false), ReferenceUpdatePolicy.NoUpdate);

                    // Each end step is checked; with no end steps present, no assertion runs.
                    foreach (var step in flow.Steps.Where(eachStep => eachStep.Step is EndStep)) {
                        var endStepResult = step.Step as EndStep;
                        FrameworkUnitTestAssertion.Assert(endStepResult.InputData[0].Name == "Result", "outcome name is not set.");
                        FrameworkUnitTestAssertion.Assert(endStepResult.InputData[0].Type.Name == "Boolean", "Output type not set correctly.");
                    }
                }
                catch (Exception ex) {
                    // Any exception, such as a null registration or failed deserialization, is
                    // turned into a test failure carrying its full text.
                    FrameworkUnitTestAssertion.AssertAlways("Error during set flow beavhior {0}", ex.ToString());
                }
                finally {
                    // Runs even when the test fails, so repeated runs leave no flow behind.
                    orm.Delete(registration);
                }
            }
        }

        /// <summary>
        /// Temporarily points the portal's login user flow at a fixed flow id and logs in. It then
        /// checks that the Username token equals the logged-in account's email address.
        /// </summary>
        public void LoginUserFlowBehaviourTest() {
            PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Kept so that the finally block can restore the previous setting even if login or the
            // assertion throws.
            string currentLoginFlowId = portalSettings.LoginUserFlowId;

            try {
                portalSettings.LoginUserFlowId = "1d7e71d4-9f40-11ea-aa29-408d5c973c5c";
                portalSettings.Store();

                SessionUserContext sessionUserContext = Helpers.LoginAndGetSessionUserContext();

                string tokenValue = UnitTestController.GetTokenValue("Username");
                string currentUserName = sessionUserContext.GetAccount().EmailAddress;

                FrameworkUnitTestAssertion.AssertEqual(tokenValue, currentUserName, $"Login user flow does not get run after user login. Expected Username: {currentUserName} and Getting: {tokenValue}");
            }
            finally {
                portalSettings.LoginUserFlowId = currentLoginFlowId;
                portalSettings.Store();
            }
        }

        /// <summary>
        /// Creates a flow from a template with SubDialogDataFlowBehaviour and runs validation three
        /// times: on the new flow, after adding an extra end step, and after removing all end
        /// steps. Each run is followed by a check for the ChangeData and Cancel end steps.
        /// </summary>
        public void SubDialogFlowBehavior_FlowHasNecessaryEndSteps_AfterValidation() {
            var sysUserCtx = UserContextHolder.GetCurrent();
            // A new Guid in the name keeps each run apart from flows created by earlier runs.
            var flowName = $"SubDialogFlowBehavior {Guid.NewGuid()}";
            var flowFullName = ConfigurationStorageService
                .Instance
                .CreateFlowFromTemplateAndBehaviorType(sysUserCtx, "69e3998a-68ac-11e6-9c89-002713cdf0f6", flowName,
                    null,
                    typeof(SubDialogDataFlowBehaviour).FullName);
            var expectedEndSteps = new[] { "ChangeData", "Cancel" };

            try {
                var fetchedRegistration = ElementRegistrationUtils.Fetch(flowFullName, false, false);
                // The flow is validated only in memory; none of the changes below are saved.
                var subDialogFlow = fetchedRegistration.GetObject<TorveNor.Design.Flow.Flow>(true);
                subDialogFlow.RunFlowValidation(false);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);

                // Adds an end step outside the expected pair; the following check still expects
                // only the expected end steps after validation.
                subDialogFlow.AddStep(new FlowStep(new EndStep("Unnecessary end step")) { Name = "Unnecessary end step", X = 300, Y = 300 });
                subDialogFlow.RunFlowValidation(false);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);

                var endSteps = subDialogFlow.GetStepsOfType(typeof(EndStep)).ToList();
                // The list is materialized first, so steps are not removed from the sequence being
                // enumerated.
                endSteps.ForEach(step => subDialogFlow.RemoveStep(step));
                // Confirms every end step is gone, so the next validation has to recreate the
                // expected ones itself.
                FrameworkUnitTestAssertion.AssertIsEmpty(subDialogFlow.GetStepsOfType(typeof(EndStep)).ToArray(), "Flow should not contain end steps");

                subDialogFlow.RunFlowValidation(false);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);
            }
            finally {
                var orm = new ORM<ElementRegistration>();
                orm.Delete(flowFullName);
            }
        }

        /// <summary>
        /// Makes the same checks as the previous test, but through a flow edit session. The flow is
        /// checked after opening it in the designer, after saving with an extra end step, and after
        /// saving with all end steps removed.
        /// </summary>
        public void
            SubDialogFlowBehavior_FlowHasNecessaryEndSteps_WhenFlowDesignerOpened() {
            var sysUserCtx = UserContextHolder.GetCurrent();
            var flowName = $"SubDialogFlowBehavior {Guid.NewGuid()}";
            var flowFullName = ConfigurationStorageService
                                .Instance
                                .CreateFlowFromTemplateAndBehaviorType(sysUserCtx, "69e3998a-68ac-11e6-9c89-002713cdf0f6", flowName, null,
                                    typeof(SubDialogDataFlowBehaviour).FullName);
            var flowSessionId = "";
            var expectedEndSteps = new[] { "ChangeData", "Cancel" };
            try {
                // Opening returns a list of named entities, and the session id comes from the one
                // named flowSessionId; First throws if no such entity exists.
                flowSessionId = FlowEditService.Instance.OpenAndGetAllFlowEntities(sysUserCtx, flowFullName)
                                .First(item => item.Name == "flowSessionId")
                                .OutputValue as string;

                // Takes the flow from the edit session, so the changes below affect the copy that
                // SaveFlow stores.
                var subDialogFlow = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);

                subDialogFlow.AddStep(new FlowStep(new EndStep("Unnecessary end step"))
                    { Name = "Unnecessary end step", X = 300, Y = 300 });
                FlowEditService.Instance.SaveFlow(sysUserCtx, flowSessionId);
 
                // Reads the flow from the session again after saving, to see what SaveFlow left
                // there.
                subDialogFlow = BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.GetFlowFromSession(flowSessionId, true);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);

                var endSteps = subDialogFlow.GetStepsOfType(typeof(EndStep)).ToList();
                endSteps.ForEach(step => subDialogFlow.RemoveStep(step));
                FrameworkUnitTestAssertion.AssertIsEmpty(subDialogFlow.GetStepsOfType(typeof(EndStep)).ToArray(), 
                    "Flow should not contain end steps");

                FlowEditService.Instance.SaveFlow(sysUserCtx, flowSessionId);

                FlowAssertion.AssertEndSteps(subDialogFlow, expectedEndSteps);
            }
            finally {
                // An empty id means opening failed, so there is no session to cancel.
                if (!string.IsNullOrEmpty(flowSessionId))
                    FlowEditService.Instance.CancelFlowEdit(sysUserCtx, flowSessionId);
                var orm = new ORM<ElementRegistration>();
                orm.Delete(flowFullName);
            }
        }
    }
}

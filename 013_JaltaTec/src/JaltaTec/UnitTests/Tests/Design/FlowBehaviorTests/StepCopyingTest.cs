/*
 * Checks that copying and pasting a flow step through FlowEditService gives the copy its own
 * referenced element rather than sharing the original's. Each test names one step in a fixed
 * stored flow and passes a delegate to StepCopyTest. That method opens an edit session, copies and
 * pastes the step under a new clipboard id, and checks that the flow gained exactly one step of
 * the same wrapped type. The delegate then checks that the copy's reference id differs from the
 * original and contains the flow id plus a dot. It also checks that the two stored registrations
 * compare as copies.
 */
using JaltaTec.UnitTests.Tests.Design.Flow;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using ConfigurationStorageService = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService;

namespace JaltaTec.UnitTests.Tests.Design.FlowBehaviorTests {
  [FrameworkUnitTestCategory(new String[] { "Unit Tests" })]
  public class StepCopyingTest : IUnitTest {

    // Every test edits this one stored flow, and each step id below must belong to it.
    private String TEST_FLOW_ID = "23e23a12-1ec2-11eb-a45e-3c58c293eedb";

    // A RuleCollectionFilterStep copy must point to a new rule element, not the original's.
    public void CopyRuleCollectionFilterStep() {
      String flowStepId = "858b00e7-233d-4765-ac99-49249ee6fc94";

      var userContext = UserContextHolder.GetCurrent();

      StepCopyTest<RuleCollectionFilterStep>(TEST_FLOW_ID, flowStepId, (flowId, origin, copy) => {
        FrameworkUnitTestAssertion.Assert(copy.RuleId != origin.RuleId,
          "the original Step and its copy both have the same Rule");
        // For TEST_FLOW_ID the copy's RuleId must contain that id followed by ".", so a rule id
        // without the flow prefix fails.
        FrameworkUnitTestAssertion.Assert(copy.RuleId.Contains(flowId + "."),
          "RuleId was formed incorrectly");

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        // Both registrations are fetched by id and compared by AssertCopy, so the copied rule must
        // exist in storage.
        ElementRegistrationAssertion.AssertCopy(
          orm.Fetch(origin.RuleId),
          orm.Fetch(copy.RuleId)
        );
      });
    }

    // Same checks as the filter test, for RuleCollectionSortStep and its RuleId.
    public void CopyRuleCollectionSortStep() {
      String flowStepId = "904c85e5-be6c-48fe-aa6d-a909a1c34008";

      var userContext = UserContextHolder.GetCurrent();

      StepCopyTest<RuleCollectionSortStep>(TEST_FLOW_ID, flowStepId, (flowId, origin, copy) => {
        FrameworkUnitTestAssertion.Assert(copy.RuleId != origin.RuleId,
          "the original Step and its copy both have the same Rule");
        FrameworkUnitTestAssertion.Assert(copy.RuleId.Contains(flowId + "."),
          "RuleId was formed incorrectly");

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        ElementRegistrationAssertion.AssertCopy(
          orm.Fetch(origin.RuleId),
          orm.Fetch(copy.RuleId)
        );
      });
    }

    // For CollectionFilterStep the reference checked is AssociatedFlowId instead of a rule id.
    public void CopyCollectionFilterStep() {
      String flowStepId = "8410cab6-6cd6-4a7d-8b27-6101b36cb05b";

      var userContext = UserContextHolder.GetCurrent();

      StepCopyTest<CollectionFilterStep>(TEST_FLOW_ID, flowStepId, (flowId, origin, copy) => {
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId != origin.AssociatedFlowId,
          "the original Step and its copy both have the same AssociatedFlowId");
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId.Contains(flowId + "."),
          "AssociatedFlowId was formed incorrectly");

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        ElementRegistrationAssertion.AssertCopy(
          orm.Fetch(origin.AssociatedFlowId),
          orm.Fetch(copy.AssociatedFlowId)
        );
      });
    }

    // Same AssociatedFlowId checks, for CollectionSortStep.
    public void CopyCollectionSortStep() {
      String flowStepId = "87ed0d2d-86a2-4545-b244-b60e4ececb6c";

      var userContext = UserContextHolder.GetCurrent();

      StepCopyTest<CollectionSortStep>(TEST_FLOW_ID, flowStepId, (flowId, origin, copy) => {
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId != origin.AssociatedFlowId,
          "the original Step and its copy both have the same AssociatedFlowId");
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId.Contains(flowId + "."),
          "AssociatedFlowId was formed incorrectly");

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        ElementRegistrationAssertion.AssertCopy(
          orm.Fetch(origin.AssociatedFlowId),
          orm.Fetch(copy.AssociatedFlowId)
        );
      });
    }

    // Same AssociatedFlowId checks, for a RunFlowForList step.
    public void CopyRunFlowsForListStep() {
      String flowStepId = "1e707fad-6251-4a13-8b03-d4d11894b3d1";

      var userContext = UserContextHolder.GetCurrent();

      StepCopyTest<RunFlowForList>(TEST_FLOW_ID, flowStepId, (flowId, origin, copy) => {
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId != origin.AssociatedFlowId,
          "the original Step and its copy both have the same AssociatedFlowId");
        FrameworkUnitTestAssertion.Assert(copy.AssociatedFlowId.Contains(flowId + "."),
          "AssociatedFlowId was formed incorrectly");

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        ElementRegistrationAssertion.AssertCopy(
          orm.Fetch(origin.AssociatedFlowId),
          orm.Fetch(copy.AssociatedFlowId)
        );
      });
    }


    // T must be the wrapped type of the chosen step; the casts at the end throw
    // InvalidCastException otherwise.
    private void StepCopyTest<T>(String flowId, String flowStepId, Action<String,T,T> testDelegate) {
      var userContext = UserContextHolder.GetCurrent();

      String sessionId = FlowAssertion.OpenFlowEditSession(userContext, flowId);
      TorveNor.Design.Flow.Flow flow = FlowEditService.GetFlowFromSession(sessionId);

      // A fresh GUID serves as the clipboard key, and the same key must be passed to both copy and
      // paste.
      String copyId = Guid.NewGuid().ToString();
      FlowStep origin = flow.GetStepById(flowStepId);
      // Cloning the array records the step count before pasting, so a later change to flow.Steps
      // cannot alter the baseline.
      var originFlowStepList = flow.Steps.Clone() as FlowStep[]; // copy list 

      // Copy must run before paste, in the same session, or there is nothing under copyId to
      // paste.
      FlowEditService.Instance.CopyFlowStep(userContext, copyId, sessionId, flowStepId);
      FlowEditService.Instance.PasteFlowStep(userContext, copyId, sessionId);

      var copyFlowStepList = flow.Steps;
      // Exactly one step must be added: for example, 5 steps before the paste must become 6 after
      // it.
      FrameworkUnitTestAssertion.AssertEqual(originFlowStepList.Length + 1,
        copyFlowStepList.Length, "Step was not copyed");

      // The pasted step is taken as the last one, so the check depends on paste appending it.
      var copy = copyFlowStepList.Last();
      FrameworkUnitTestAssertion.AssertEqual(copy.WrappedStep.GetType(),
        origin.WrappedStep.GetType(), "");

      // The casts pass through object so the generic conversion compiles. A null delegate skips
      // the type-specific checks.
      testDelegate?.Invoke(flowId, (T)(object)origin.WrappedStep, (T)(object)copy.WrappedStep);
    }
  }
}

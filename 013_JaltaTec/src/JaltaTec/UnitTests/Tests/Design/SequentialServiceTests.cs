/*
 * Tests the sequential data-selection service, which builds a dotted data path one piece at a time
 * and reports validation and resolved sample values for each piece. Most tests open an editing
 * session through SequentialServiceUtility for a flow step, a rule step anchor or a matrix rule
 * result cell. The session is then used inside a callback that returns false. SequentialService
 * calls that change the sequence return the updated session, so the tests assign it back and read
 * Sequence, SelectedPath, NextItems and per-piece ValidationIssues from that result. Setup and
 * TearDown register and unregister the shared user context and its client event session around
 * every test. The tests depend on stored flows and rules looked up by the id constants.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web;

namespace JaltaTec.UnitTests.Tests.Design
{
    /// <summary>
    /// The category attribute reads the public constant below, so the test runner groups every test
    /// here under that category name.
    /// </summary>
    [FrameworkUnitTestCategory(DATA_SELECTION_CATEGORY)]
    public class SequentialServiceTests : IUnitTest
    {
        /// <summary>
        /// Public because the class-level category attribute refers to it; changing the text moves
        /// these tests to a different category in the runner.
        /// </summary>
        public const string DATA_SELECTION_CATEGORY = "Data Selection Tests";
        /// <summary>
        /// Ids of stored flows, steps and rules that the tests open for editing. Several tests
        /// assert exact paths, names and values, so they only pass while the stored definitions
        /// keep the data they expect.
        /// </summary>
        private const string FLOW_ID = "9c09961c-1fad-11e9-b206-f8633fd1a537";
        private const string STEP_ID = "80765851-975f-40fb-9cfd-247997b070ee";
        /// <summary>
        /// Flow and step used by the two tests that check how a stored plain Path value is handled
        /// when its data is missing.
        /// </summary>
        private const string FLOW_V5_ID = "a1ce8b7a-3371-11e9-b468-08002706cc86";
        private const string STEP_V5_ID = "80765851-975f-40fb-9cfd-247997b070ee";
        /// <summary>
        /// Flow and rule whose data yields resolved values, used by the tests that check
        /// ResolvedValue on pieces and next items.
        /// </summary>
        private const string RESOLVABLE_DATA_FLOW_ID = "6ec91caa-3939-11e9-b222-f8633fd1a537";
        private const string RESOLVABLE_DATA_FLOW_STEP_ID = "80765851-975f-40fb-9cfd-247997b070ee";
        private const string RESOLVABLE_DATA_RULE_ID = "778273e7-38fa-11e9-b222-f8633fd1a537";
        private const string RESOLVABLE_DATA_RULE_STEP_ID = "2c84254e-726b-4eb3-a1c9-de842ee6506e";
        /// <summary>
        /// Rule whose steps select a constant named Password, used to check that its resolved value
        /// is masked.
        /// </summary>
        private const string HIDDEN_VALUE_RULE_ID = "5c097d11-bf37-11e9-b297-f8633fd1a537";

        /// <summary>
        /// Created once per instance and passed to every service call, so Setup, TearDown and all
        /// tests work with the same context and client event session id.
        /// </summary>
        readonly PasswordCredentialsUserContext userContext = WebTestConstants.CreatePasswordCredentialsUserContext();

        [UnitTestSetupMethod]
        public void Setup()
        {
            // Registration has to come first: the next call reads UserContextHolder.GetCurrent()
            // to find the context for the client event session.
            UserContextHolder.Register(userContext);
            ClientEventsService.Instance.RegisterSession(UserContextHolder.GetCurrent(),
                userContext.ClientEventSessionId);
        }

        [UnitTestTeardownMethod]
        public void TearDown()
        {
            // Reverses Setup so that later tests start without this context or its client event
            // session registered.
            UserContextHolder.UnRegister(userContext, true);
            ClientEventsService.Instance.UnRegisterSession(UserContextHolder.GetCurrent(),
                userContext.ClientEventSessionId);
        }

        /// <summary>
        /// Appends four pieces one call at a time and checks that SelectedPath is the piece names
        /// joined by dots. For example, after "Flow Data" and then "CurrentAccount", the path is
        /// "Flow Data.CurrentAccount" and the sequence holds 2 pieces.
        /// </summary>
        public void AddItems()
        {
            // Locates the edited value inside the step: the "name" entry under Inputs and its
            // "name__path" companion that stores the selected path.
            var affectedPropertyPath = new[] {"Inputs", "name", "name__path"};
            // The helper opens the flow step for editing and hands the callback the flow session,
            // the sequence session for the property path and the editor snapshot.
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, affectedPropertyPath,
                (flowSession, session, editorSnapshot) =>
                {
                    // Precondition: the stored step has no path selected for "name", so each count
                    // below equals the number of AddPiece calls made so far.
                    FrameworkUnitTestAssertion.AssertIsEmpty(session.Sequence, "Sequence should be empty");
                    // AddPiece takes the name of one of the current next items and returns the
                    // session with that piece appended at the end.
                    session = SequentialService.Instance.AddPiece(userContext, session.SessionId, "Flow Data");
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, "Sequence should contain 1 piece");
                    var expectedPath = "Flow Data";
                    FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath ,$"Path should be '{expectedPath}', but got: {session.SelectedPath}");

                    session = SequentialService.Instance.AddPiece(userContext, session.SessionId, "CurrentAccount");
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 2, "Sequence should contain 2 piece");
                    expectedPath = "Flow Data.CurrentAccount";
                    FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");
 
                    session = SequentialService.Instance.AddPiece(userContext, session.SessionId, "AllowedImpersonations");
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 3, "Sequence should contain 3 piece");
                    expectedPath = "Flow Data.CurrentAccount.AllowedImpersonations";
                    FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");

                    session = SequentialService.Instance.AddPiece(userContext, session.SessionId, "First");
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 4, "Sequence should contain 4 piece");
                    expectedPath = "Flow Data.CurrentAccount.AllowedImpersonations.First";
                    FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");

                    return false; //without cancel operation;

                });
        }

        /// <summary>
        /// Shows that RemovePiece also cuts off every piece after the removed one. Removing the
        /// piece at index 1 of a 4-piece sequence leaves only "Flow Data", and removing the last
        /// piece each time shrinks the sequence by one, down to an empty sequence.
        /// </summary>
        public void RemoveItems()
        {
            var propertyPath = new[] {"Inputs", "name", "name__path"};
           SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, propertyPath, (flowSession, session, editorSnapshot) =>
            {
                FrameworkUnitTestAssertion.AssertIsEmpty(session.Sequence, "Sequence should be empty");

                // SelectPath adds the given names in order. The result is the same as the four
                // AddPiece calls in AddItems.
                session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new []{ "Flow Data", "CurrentAccount",  "AllowedImpersonations", "First"});
                var expectedPath = "Flow Data.CurrentAccount.AllowedImpersonations.First";
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 4, "Sequence should contain 4 piece");
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");

                // Index 1 is "CurrentAccount", so the pieces after it ("AllowedImpersonations" and
                // "First") go with it.
                var firstId = session.Sequence[1].Id;
                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, firstId);
                expectedPath = "Flow Data";
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but contains {session.Sequence.Length}");
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");


                // SelectPath appends to the existing "Flow Data" piece rather than starting over,
                // so three more names bring the count back to 4.
                session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new[] { "CurrentAccount", "AllowedImpersonations", "First" });
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 4, "Sequence should contain 4 piece");
                // Removing the last piece four times in a row takes the count 4, 3, 2, 1, 0. The
                // last removal shows that a sequence can become empty.
                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 3, $"Sequence should contain 3 piece, but got {session.Sequence.Length}");
                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 2, $"Sequence should contain 2 piece, but got {session.Sequence.Length}");
                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 0, $"Sequence should contain 0 piece, but got {session.Sequence.Length}");

                return false; //without cancel operation;

            });
        }

        /// <summary>
        /// ReplacePiece swaps the last piece in place. The length stays 3 while the path changes
        /// from "...AllowedImpersonations" to "...AccountID", and because AccountID has no children
        /// NextItems becomes empty.
        /// </summary>
        public void ReplaceItem()
        {
            var propertyPath = new[] {"Inputs", "name", "name__path"};
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, propertyPath, (flowSession, session, editorSnapshot) =>
            {
                FrameworkUnitTestAssertion.AssertIsEmpty(session.Sequence, "Sequence should be empty");
                session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new[] { "Flow Data", "CurrentAccount", "AllowedImpersonations" });
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 3, $"Sequence should contain 3 item, but got {session.Sequence.Length}");
                // NextItems lists the children of the last piece. The check passes if any one of
                // the three names is offered.
                var hasAccountProperty = session.NextItems.Any(item => item.Name == "All AllowedImpresionatonFromAccountEmail" || item.Name == "First" || item.Name == "Last");
                FrameworkUnitTestAssertion.Assert(hasAccountProperty, "There isn't properties for 'AllowedImpersonations'");

                // Replacement is addressed by the piece id and takes the name of the new item.
                session = SequentialService.Instance.ReplacePiece(userContext, session.SessionId, session.Sequence.Last().Id, "AccountID");
                FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 3, $"Sequence should contain 3 item, but got {session.Sequence.Length}");
                var expectedPath = "Flow Data.CurrentAccount.AccountID";
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");
                FrameworkUnitTestAssertion.AssertIsEmpty(session.NextItems, $"Should not be next items, but got {session.NextItems.Length}");
                return false; //without cancel operation;

            });
        }

        /// <summary>
        /// The stored "missing Input" value holds a path whose data does not exist. Opening it
        /// still builds the three pieces of "missingInput.ParentFolder.AllTagsData", each with its
        /// own "is missing" issue, and the editor snapshot carries a single Unresolvable issue for
        /// the whole path.
        /// </summary>
        public void ValidationForFirstItem()
        {
            var propertyPath = new[] {"Inputs", "missing Input", "missing Input__path"};
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, propertyPath, (flowSession, session, editorSnapshot) =>
            {
                // The snapshot-level issue is checked separately from the per-piece issues below.
                // The snapshot reports the path as a whole, while each piece reports its own
                // missing segment.
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Reason, "Selected path is not valid");
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Level, BreakLevel.Unresolvable);
                FrameworkUnitTestAssertion.AssertNotEmpty(session.Sequence, "Sequence should not be empty");
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence.Length, 3);
                FrameworkUnitTestAssertion.AssertEqual(session.SelectedPath, "missingInput.ParentFolder.AllTagsData");
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[0].ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[0].ValidationIssues[0].Reason, "[missingInput] is missing");

                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[1].ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[1].ValidationIssues[0].Reason, "[ParentFolder] is missing");
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[2].ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(session.Sequence[2].ValidationIssues[0].Reason, "[AllTagsData] is missing");
                return false; //without cancel operation;

            });
        }

        /// <summary>
        /// The "account" input starts unresolved with an empty sequence. After a path is built,
        /// only the last piece carries a type-compatibility issue, and removing pieces moves that
        /// check to the new last piece. AccountID and Flow Data both give issues, while
        /// CurrentAccount gives none.
        /// </summary>
        public void ValidationForLastItem()
        {
            var propertyPath = new[] {"Inputs", "account", "account__path"};
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, propertyPath, (flowSession, session, editorSnapshot) =>
            {
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Reason, "Data not found");
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Level, BreakLevel.Unresolvable);

                FrameworkUnitTestAssertion.AssertIsEmpty(session.Sequence, "Sequence should be empty");

                session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new []{"Flow Data", "CurrentAccount", "AccountID"});
                var expectedPath = "Flow Data.CurrentAccount.AccountID";
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");
                // Only the last piece is read here, since the check compares the selected end of
                // the path with the type the input expects.
                var validations = session.Sequence.Last().ValidationIssues;
                FrameworkUnitTestAssertion.AssertNotEmpty(validations, "Last item should have validation, because of string cannot be assigned to Account");

                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                expectedPath = "Flow Data.CurrentAccount";
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");
                validations = session.Sequence.Last().ValidationIssues;
                // CurrentAccount is the one end point in this test whose last piece reports no
                // issue.
                FrameworkUnitTestAssertion.AssertIsEmpty(validations, "Should not be validations");

                session = SequentialService.Instance.RemovePiece(userContext, session.SessionId, session.Sequence.Last().Id);
                expectedPath = "Flow Data";
                FrameworkUnitTestAssertion.Assert(session.SelectedPath == expectedPath, $"Path should be '{expectedPath}', but got: {session.SelectedPath}");
                validations = session.Sequence.Last().ValidationIssues;
                FrameworkUnitTestAssertion.AssertNotEmpty(validations, "Last item should have validation, because of FlowData cannot be assigned to Account");
                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Opens a stored rule flow whose output path points at a form control that the form no
        /// longer contains. The first piece stays valid, and the second and third pieces each
        /// report one "is missing" issue for their segment.
        /// </summary>
        public void PickerShouldHaveValidations_WhenPathPartMissing()
        {
            var flowId = "c8fdde28-80e0-11eb-aad7-f8633fd1a537.0f0cc136-11ca-4006-9ba3-e50cb7987f89.ruleflow";
            var stepId = "7f967c41-af1f-41b2-8221-654332685c2b";
            var propertyPath = new[] { "Inputs", "output", "output__path" };
            // Discards the flow session; only the sequence session and the editor snapshot are
            // checked.
            SequentialServiceUtility.FlowStepEditing(userContext, flowId, stepId, propertyPath, (_, sequenceSession, editorSnapshot) =>
            {
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues.Length, 1);
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Reason, "Selected path is not valid");
                FrameworkUnitTestAssertion.AssertEqual(editorSnapshot.ValidationIssues[0].Level, BreakLevel.Unresolvable);

                // The first piece resolves, so only the pieces from the missing control onward
                // report issues.
                FrameworkUnitTestAssertion.AssertIsEmpty(sequenceSession.Sequence[0].ValidationIssues, "The first piece should not have any validations");
                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.Sequence[1].ValidationIssues.Length, 1, "The second piece should have 1 validation, because form doesn't contain chosen form control");
                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.Sequence[1].ValidationIssues[0].Reason, "[TextBox] is missing");
                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.Sequence[2].ValidationIssues.Length, 1, "The third piece should have 1 validation, because form doesn't contain chosen form control");
                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.Sequence[2].ValidationIssues[0].Reason, "[Value] is missing");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Switches the list selection type of a single array piece and checks the two flags
        /// recomputed after each Update. All: ChangeType off, ShowRule off. First and Last:
        /// ChangeType on, ShowRule off. Matching and LastMatching: both on. Random: ChangeType off,
        /// ShowRule on. The sequence length stays 1 throughout.
        /// </summary>
        public void ChangingListSelectionType()
        {
            var propertyPath = new[] {"Inputs", "name", "name__path"};
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, propertyPath,
                (flowSession, session, editorSnapshot) =>
                {
                    FrameworkUnitTestAssertion.AssertIsEmpty(session.Sequence, "Sequence should be empty");
                    // "stringArray" is a root item that is a list, which is why it has a
                    // ListSelectionType at all.
                    session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new[] { "stringArray" });

                    var lastStep = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    // These defaults describe a piece that selects the whole list: ChangeType and
                    // ShowRule are both off.
                    FrameworkUnitTestAssertion.Assert(!lastStep.ChangeType, "Should not be ability to change type for array");
                    FrameworkUnitTestAssertion.Assert(lastStep.ListSelectionType == SelectionType.All, $"ListSelectionType should be All by default, but got {lastStep.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(!lastStep.ShowRule, $"Shouldn't be ability to pick rule when selection type = {SelectionType.All}");

                    // The piece read from the session is changed and passed back to Update. The
                    // flags asserted next come from the piece in the returned session, because the
                    // service recomputes them.
                    lastStep.ListSelectionType = SelectionType.First;
                    session = SequentialService.Instance.Update(userContext, session.SessionId, lastStep);
                    var updatedStep = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    FrameworkUnitTestAssertion.Assert(updatedStep.ChangeType, "Should be ability to change type for array when picked selectionType = First");
                    FrameworkUnitTestAssertion.Assert(updatedStep.ListSelectionType == SelectionType.First, $"ListSelectionType should be All by default, but got {updatedStep.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(!updatedStep.ShowRule, $"Shouldn't be ability to pick rule when selection type = {SelectionType.First}");

                    // Each later step changes the piece taken from the previous Update result, so
                    // every switch starts from the state the service last returned.
                    updatedStep.ListSelectionType = SelectionType.Matching;
                    session = SequentialService.Instance.Update(userContext, session.SessionId, updatedStep);
                    var firstStep = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    FrameworkUnitTestAssertion.Assert(firstStep.ChangeType, $"Should be ability to change type for array when picked selectionType = {SelectionType.Matching}");
                    FrameworkUnitTestAssertion.Assert(firstStep.ListSelectionType == SelectionType.Matching, $"ListSelectionType should be All by default, but got {firstStep.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(firstStep.ShowRule, $"Should be ability to pick rule when selection type = {SelectionType.Matching}");

                    firstStep.ListSelectionType = SelectionType.Last;
                    session = SequentialService.Instance.Update(userContext, session.SessionId, firstStep);
                    var matchingStep = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    FrameworkUnitTestAssertion.Assert(matchingStep.ChangeType, $"Should be ability to change type for array when picked selectionType = {SelectionType.Last}");
                    FrameworkUnitTestAssertion.Assert(matchingStep.ListSelectionType == SelectionType.Last, $"ListSelectionType should be All by default, but got {matchingStep.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(!matchingStep.ShowRule, $"Shouldn't be ability to pick rule when selection type = {SelectionType.Last}");

                    matchingStep.ListSelectionType = SelectionType.LastMatching;
                    session = SequentialService.Instance.Update(userContext, session.SessionId, matchingStep);
                    var lastMatchingStep = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    FrameworkUnitTestAssertion.Assert(lastMatchingStep.ChangeType, $"Should be ability to change type for array when picked selectionType = {SelectionType.LastMatching}");
                    FrameworkUnitTestAssertion.Assert(lastMatchingStep.ListSelectionType == SelectionType.LastMatching, $"ListSelectionType should be All by default, but got {lastMatchingStep.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(lastMatchingStep.ShowRule, $"Should be ability to pick rule when selection type = {SelectionType.LastMatching}");

                    // Random is the one type here where ShowRule is on but ChangeType is off.
                    lastMatchingStep.ListSelectionType = SelectionType.Random;
                    session = SequentialService.Instance.Update(userContext, session.SessionId, lastMatchingStep);
                    var lastStepCovered = session.Sequence.Last();
                    FrameworkUnitTestAssertion.Assert(session.Sequence.Length == 1, $"Sequence should contain 1 piece, but got {session.Sequence.Length}");
                    FrameworkUnitTestAssertion.Assert(!lastStepCovered.ChangeType, $"Shouldn't be ability to change type for array when picked selectionType = {SelectionType.Random}");
                    FrameworkUnitTestAssertion.Assert(lastStepCovered.ListSelectionType == SelectionType.Random, $"ListSelectionType should be All by default, but got {lastStepCovered.ListSelectionType}");
                    FrameworkUnitTestAssertion.Assert(lastStepCovered.ShowRule, $"Should be ability to pick rule when selection type = {SelectionType.Random}");

                    return false; //without cancel operation;

                });
        }

        /// <summary>
        /// The V5 flow stores its selection as a plain Path value with no piece object. When the
        /// data behind that path is missing, opening the editor must keep the stored Path non-empty
        /// and leave "piece" null.
        /// </summary>
        public void MigrateFromPathToPiece_WhenDataIsMissing_ShouldNotRemovePath()
        {
            var propertyPath = new[] { "Inputs", "name", "name__path" };
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_V5_ID, STEP_V5_ID, propertyPath, (_, sequenceSession, __) =>
            {   
                // The static GetSession returns the server-side session, which carries the
                // EditingContextId that the client-facing sequence session does not expose here.
                var session = SequentialService.GetSession(sequenceSession.SessionId);

                // Reads only the editor configuration values under the property path in the
                // editing context.
                var editingContextSnapshot = ContextProviderService.Instance.GetPartialSnapshot(userContext, session.EditingContextId, propertyPath);
                // First throws if there is no "Path" entry; the as-cast gives null if its value is
                // not a string.
                var path = editingContextSnapshot.EditorConfigurationValues.First(item => item.Name == "Path").OutputValue as string;
                var pieceObject = editingContextSnapshot.EditorConfigurationValues.First(item => item.Name == "piece").OutputValue;
                // The as-cast gives null both when nothing is stored and when the value is not a
                // SelectValuePiece. Either case satisfies the null assertion below.
                var piece = pieceObject as SelectValuePiece;

                FrameworkUnitTestAssertion.AssertStringNotEmpty(path, "Expected Path: 'account.FirstName', but expected: " + path);
                FrameworkUnitTestAssertion.AssertIsNull(piece, "Expected piece is null, but got: " + piece);

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Selects a new path for the V5 flow's missing-data input and saves it. The Path
        /// configuration value must then equal the names joined by dots.
        /// </summary>
        public void SetPieceWhenDataIsMissing()
        {
            var propertyPath = new[] { "Inputs", "name", "name__path" };
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_V5_ID, STEP_V5_ID, propertyPath,
                (_, sequenceSession, __) =>
                {
                    var newPath = new[] { "Flow Data", "CurrentAccount", "FirstName" };
                    FrameworkUnitTestAssertion.AssertIsEmpty(sequenceSession.Sequence, "Sequence should be empty");
                    // Three names give three pieces.
                    sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, newPath);
                    FrameworkUnitTestAssertion.Assert(sequenceSession.Sequence.Length == 3, $"Sequence should contain 1 piece, but got {sequenceSession.Sequence.Length}");

                    // Saving writes the sequence into the editing context. The snapshot read below
                    // only shows the new Path after this call.
                    SequentialService.Instance.SaveEditSession(userContext, sequenceSession.SessionId, false, false);
                    var session = SequentialService.GetSession(sequenceSession.SessionId);

                    var editingContextSnapshot =
                        ContextProviderService.Instance.GetPartialSnapshot(userContext, session.EditingContextId,
                            propertyPath);
                    var path = editingContextSnapshot.EditorConfigurationValues
                        .First(item => item.Name == "Path").OutputValue as string;
                    var pieceObject = editingContextSnapshot.EditorConfigurationValues.First(item => item.Name == "piece").OutputValue;
                    var piece = pieceObject as SelectValuePiece;

                    // Gives "Flow Data.CurrentAccount.FirstName", the same joining the service
                    // uses for SelectedPath.
                    string expectedPath = string.Join(".", newPath);
                    FrameworkUnitTestAssertion.Assert(path == expectedPath,
                        $"Expected Path: {expectedPath}, but got: '{path}'");


                    return false; //without cancel operation;
                });
        }

        /// <summary>
        /// Once a sample is started on the rule session, pieces and next items show ResolvedValue
        /// from that sample. The sequence session has to be fetched again with GetEditSession to
        /// see those values.
        /// </summary>
        public void ShouldShowResolvableValue_ForRuleInputData_WhenSampling()
        {
            SequentialServiceUtility.RuleStepAnchorEditing(userContext, RESOLVABLE_DATA_RULE_ID, RESOLVABLE_DATA_RULE_STEP_ID, (ruleSession, sequenceSession) =>
            {
                RuleEditService.Instance.StartSampling(userContext, ruleSession.RuleSessionId, "0651f5b0-6f5f-4fa5-be37-beb158e2d018");
                // The session passed in predates sampling, so its ResolvedValue fields would not
                // reflect the sample.
                sequenceSession = SequentialService.Instance.GetEditSession(userContext, sequenceSession.SessionId);

                var expectedFirstValue = "robin";
                var expectedSecondValue = "fairweather";

                var firstSegment = sequenceSession.Sequence.First();
                FrameworkUnitTestAssertion.Assert(firstSegment.ResolvedValue == expectedFirstValue, $"Expected resolved value: '{expectedFirstValue}', but got: '{firstSegment.ResolvedValue}'");

                // Removing the first piece leaves an empty sequence, so NextItems lists the root
                // items. Among them, firstName has to resolve to the same value the removed piece
                // showed.
                sequenceSession = SequentialService.Instance.RemovePiece(userContext, sequenceSession.SessionId, firstSegment.Id);

                var nextFirstValue = sequenceSession.NextItems.First(item=>item.Name == "firstName");
                var nextSecondValue = sequenceSession.NextItems.First(item => item.Name == "lastName");

                FrameworkUnitTestAssertion.Assert(nextFirstValue.ResolvedValue == expectedFirstValue, $"Expected Path: '{expectedFirstValue}', but got: '{nextFirstValue.ResolvedValue}'");
                FrameworkUnitTestAssertion.Assert(nextSecondValue.ResolvedValue == expectedSecondValue, $"Expected Path: '{expectedSecondValue}', but got: '{nextSecondValue.ResolvedValue}'");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Same checks as the sampling test but without StartSampling, so the expected values
        /// differ from the sampled ones.
        /// </summary>
        public void ShouldShowResolvableValue_ForRuleInputData()
        {
            SequentialServiceUtility.RuleStepAnchorEditing(userContext, RESOLVABLE_DATA_RULE_ID, RESOLVABLE_DATA_RULE_STEP_ID, (_, sequenceSession) =>
            {
                // Fetches the current session state before reading resolved values.
                sequenceSession = SequentialService.Instance.GetEditSession(userContext, sequenceSession.SessionId);

                var expectedFirstValue = "Morgan";
                var expectedSecondValue = "Lindqvist";

                var firstSegment = sequenceSession.Sequence.First();
                FrameworkUnitTestAssertion.Assert(firstSegment.ResolvedValue == expectedFirstValue, $"Expected resolved value: '{expectedFirstValue}', but got: '{firstSegment.ResolvedValue}'");

                sequenceSession = SequentialService.Instance.RemovePiece(userContext, sequenceSession.SessionId, firstSegment.Id);

                var nextFirstValue = sequenceSession.NextItems.First(item => item.Name == "firstName");
                var nextSecondValue = sequenceSession.NextItems.First(item => item.Name == "lastName");

                FrameworkUnitTestAssertion.Assert(nextFirstValue.ResolvedValue == expectedFirstValue, $"Expected Path: '{expectedFirstValue}', but got: '{nextFirstValue.ResolvedValue}'");
                FrameworkUnitTestAssertion.Assert(nextSecondValue.ResolvedValue == expectedSecondValue, $"Expected Path: '{expectedSecondValue}', but got: '{nextSecondValue.ResolvedValue}'");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Clears the existing selection and picks Flow Data.InitiatingUserEmail. The second piece
        /// must resolve to the email address of the root user context's account.
        /// </summary>
        public void ShouldShowResolvableValueForRuleConstants()
        {
            var ruleStepId = RESOLVABLE_DATA_RULE_STEP_ID;
            var ruleId = RESOLVABLE_DATA_RULE_ID;

            SequentialServiceUtility.RuleStepAnchorEditing(userContext, ruleId, ruleStepId, (_, sequenceSession) =>
            {
                var firstSegment = sequenceSession.Sequence.First();

                sequenceSession = SequentialService.Instance.RemovePiece(userContext, sequenceSession.SessionId, firstSegment.Id);
                // After the removal the sequence is empty, so index 1 below is
                // "InitiatingUserEmail" and index 0 is "Flow Data".
                sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, new[] { "Flow Data", "InitiatingUserEmail" });

                // Compares with the root user context, not with the context registered in Setup.
                var expectedEmailAddress = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
                var actualEmailAddress = sequenceSession.Sequence.ElementAt(1).ResolvedValue;

                FrameworkUnitTestAssertion.Assert(actualEmailAddress == expectedEmailAddress, $"Expected Path: '{expectedEmailAddress}', but got: '{actualEmailAddress}'");
                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// The step selects the constant named Password, whose stored value is readable through
        /// FlowConstant, while the last piece must show only "*****" as its resolved value.
        /// </summary>
        public void ShouldHideValue_ForPiece_WhenSelectedPasswordValue()
        {
            var ruleStepId = "6b30cb93-642a-4659-a64e-6c9472450370";
            var filedName = "Password";

            SequentialServiceUtility.RuleStepAnchorEditing(userContext, HIDDEN_VALUE_RULE_ID, ruleStepId, (_, sequenceSession) =>
            {
                var constantSegment = sequenceSession.Sequence.Last();
                // First throws when no constant has this name, so the test fails at this line
                // before the not-null check is reached.
                var constant = FlowConstant.GetAllConstants().First(item => item.EntityName == filedName);
                FrameworkUnitTestAssertion.AssertNotNull(constant, $"Constant with name \"{filedName}\" is not found");
                FrameworkUnitTestAssertion.AssertEqual(constant.GetConstantValue(), "123456789");
                // Confirms the last piece is the Password constant before checking that its value
                // is masked.
                FrameworkUnitTestAssertion.AssertEqual(constantSegment.OriginalDataDescription.DisplayName, filedName);
                FrameworkUnitTestAssertion.AssertEqual(constantSegment.ResolvedValue, "*****");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Same masking as the previous test, applied to a Password entry offered in NextItems
        /// instead of a selected piece.
        /// </summary>
        public void ShouldHideValue_ForSubProperty_WhenSelectedPasswordValue()
        {
            var ruleStepId = "85059199-33ed-445b-a89b-7741d55e49bd";
            var fieldName = "Password";

            SequentialServiceUtility.RuleStepAnchorEditing(userContext, HIDDEN_VALUE_RULE_ID, ruleStepId, (_, sequenceSession) =>
            {
                // First throws if NextItems has no entry with this name.
                var subProperty = sequenceSession.NextItems.First(item => item.Name == fieldName);
                var constant = FlowConstant.GetAllConstants().First(item => item.EntityName == fieldName);
                FrameworkUnitTestAssertion.AssertNotNull(constant, $"Constant with name \"{fieldName}\" is not found");

                FrameworkUnitTestAssertion.AssertEqual(constant.GetConstantValue(), "123456789");
                FrameworkUnitTestAssertion.AssertEqual(subProperty.Name, fieldName);
                FrameworkUnitTestAssertion.AssertEqual(subProperty.ResolvedValue, "*****");


                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Flow counterpart of the rule sampling test. Sampling starts through FlowEditService on
        /// the flow session, and the sequence session is fetched again afterwards.
        /// </summary>
        public void ShouldShowResolvableValueForFlowInputData()
        {
            SequentialServiceUtility.FlowStepEditing(userContext, RESOLVABLE_DATA_FLOW_ID, RESOLVABLE_DATA_FLOW_STEP_ID, new[] { "Inputs", "name", "name__path" }, (flowSession, sequenceSession, _) =>
            {
                FlowEditService.Instance.StartSampling(userContext, flowSession.FlowSessionId, "0651f5b0-6f5f-4fa5-be37-beb158e2d018");
                sequenceSession = SequentialService.Instance.GetEditSession(userContext, sequenceSession.SessionId);

                var expectedFirstValue = "robin";
                var expectedSecondValue = "fairweather";

                var firstSegment = sequenceSession.Sequence.First();
                FrameworkUnitTestAssertion.Assert(firstSegment.ResolvedValue == expectedFirstValue, $"Expected resolved value: '{expectedFirstValue}', but got: '{firstSegment.ResolvedValue}'");

                // The empty sequence left after removal makes NextItems the root items, which
                // carry the sampled values.
                sequenceSession = SequentialService.Instance.RemovePiece(userContext, sequenceSession.SessionId, firstSegment.Id);

                var nextFirstValue = sequenceSession.NextItems.First(item => item.Name == "firstName");
                var nextSecondValue = sequenceSession.NextItems.First(item => item.Name == "lastName");

                FrameworkUnitTestAssertion.Assert(nextFirstValue.ResolvedValue == expectedFirstValue, $"Expected Path: '{expectedFirstValue}', but got: '{nextFirstValue.ResolvedValue}'");
                FrameworkUnitTestAssertion.Assert(nextSecondValue.ResolvedValue == expectedSecondValue, $"Expected Path: '{expectedSecondValue}', but got: '{nextSecondValue.ResolvedValue}'");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Rebuilds the path as Flow Data.PortalEmailAddress. The second piece must resolve to the
        /// default email address in the internal portal settings.
        /// </summary>
        public void ShouldShowResolvableValueForFlowConstants()
        {
            SequentialServiceUtility.FlowStepEditing(userContext, RESOLVABLE_DATA_FLOW_ID, RESOLVABLE_DATA_FLOW_STEP_ID, new []{"Inputs", "name", "name__path"}, (flowSession, sequenceSession, editorSnapshot) =>
            {
                var firstSegment = sequenceSession.Sequence.First();

                sequenceSession = SequentialService.Instance.RemovePiece(userContext, sequenceSession.SessionId, firstSegment.Id);
                sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, new[] {"Flow Data", "PortalEmailAddress"});

                var expectedEmailAddress = PortalSettingsService.GetInternalPortalSettings().DefaultEmailAddress;
                var actualEmailAddress = sequenceSession.Sequence.ElementAt(1).ResolvedValue;

                FrameworkUnitTestAssertion.Assert(actualEmailAddress == expectedEmailAddress, $"Expected Path: '{expectedEmailAddress}', but got: '{actualEmailAddress}'");
                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Turns the first piece into a rule and adds two steps to it through the rule editor, then
        /// saves. The sequence session's root rule must then hold 3 steps: the 1 it starts with
        /// plus the 2 added.
        /// </summary>
        public void RuleShouldBeUpdated_AfterCompleteEditing_WhenThereIsSequenceSession()
        {
            var flowId = "3e9cefe4-3e50-11e9-b223-f8633fd1a537";
            var stepId = "80765851-975f-40fb-9cfd-247997b070ee";
            var propertyPath = new[] { "Inputs", "string", "string__path" };
            SequentialServiceUtility.FlowStepEditing(userContext, flowId, stepId, propertyPath, (_, sequenceSession, __) =>
            {
                var ruleName = Guid.NewGuid().ToString();
                // Stays empty until CreateRule has returned, so the finally block below deletes a
                // registration only after one has been created.
                var ruleId = "";

                try
                {

                    var piece = sequenceSession.Sequence.First();
                    // CreateRule replaces the piece, so the first piece is read again to get its
                    // new id and RuleId.
                    sequenceSession = SequentialService.Instance.CreateRule(userContext, sequenceSession.SessionId, piece.Id);
                    piece = sequenceSession.Sequence.First();
                    ruleId = piece.Id;

                    var ruleSession = RuleEditService.Instance.OpenRuleForEditing(userContext, piece.RuleId);
                    var ruleEditingContextId = RuleEditService.Instance.GetEditContextForRule(userContext, ruleSession.RuleSessionId);
                    var ruleSteps = RuleEditService.Instance.GetStepDisplayData(userContext, ruleSession.RuleSessionId, false);
                    var firstStepId = ruleSteps.First().Id;

                    // Both steps are added relative to the first step, which takes the count from
                    // 1 to 3.
                    RuleEditService.Instance.AddStep(userContext, ruleSession.RuleSessionId, firstStepId);
                    RuleEditService.Instance.AddStep(userContext, ruleSession.RuleSessionId, firstStepId);

                    ruleSteps = RuleEditService.Instance.GetStepDisplayData(userContext, ruleSession.RuleSessionId, false);
                    // The rule is saved before the edit session is fetched again, so the sequence
                    // session sees the saved steps.
                    RuleEditService.Instance.SaveRule(userContext, ruleSession.RuleSessionId);
                    sequenceSession = SequentialService.Instance.GetEditSession(userContext, sequenceSession.SessionId);
                    piece = sequenceSession.Sequence.First();

                    // The static GetSession exposes Root.Rule, where the step count of the linked
                    // rule can be read.
                    var sequence = SequentialService.GetSession(sequenceSession.SessionId);
                    var stepsCount = sequence.Root.Rule.Steps.Length;
                    var expectedStepsCount = 3;
                    FrameworkUnitTestAssertion.Assert(stepsCount == expectedStepsCount, $"Expected steps count: ${expectedStepsCount}, but got: ${stepsCount}");
                }
                finally
                {
                    // Runs even when an assertion throws, so the registration created for the rule
                    // is removed after every run that got past CreateRule.
                    if (!string.IsNullOrEmpty(ruleId))
                    {
                        new ORM<ElementRegistration>().Delete(ruleId);
                    }
                }

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Selects a string for a bool input and attaches a "To Boolean" converter to the piece.
        /// The piece keeps its display name "string" and returns the converter name and target
        /// type, and setting both back to null removes the converter again.
        /// </summary>
        public void ShouldSetAndClearConverter()
        {
            var flowId = "276d4753-4eda-11e9-b22a-f8633fd1a537";
            var stepId = "80765851-975f-40fb-9cfd-247997b070ee";
            var propertyPath = new[] { "Inputs", "bool", "bool__path" };
            SequentialServiceUtility.FlowStepEditing(userContext, flowId, stepId, propertyPath, (_, sequenceSession, __) =>
            {
                FrameworkUnitTestAssertion.Assert(sequenceSession.Sequence.Length == 0, $"Should be empty, but contains: {sequenceSession.Sequence.Length}");
                sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, new[] { "string" });
                // LastOrDefault gives null if SelectPath added nothing, so the property sets below
                // would throw.
                var piece = sequenceSession.Sequence.LastOrDefault();
                var converterName = "To Boolean";
                var converterType = "System.Boolean";
                piece.ConverterName = converterName;
                piece.AsType = converterType;
                // Update sends the changed piece back. The values asserted next come from the
                // piece in the returned session.
                sequenceSession = SequentialService.Instance.Update(userContext, sequenceSession.SessionId, piece);
                var actualPiece = sequenceSession.Sequence.First();
                var actualName = actualPiece.OriginalDataDescription.DisplayName;
                var expectedName = "string";

                FrameworkUnitTestAssertion.Assert(sequenceSession.Sequence.Length == 1, "Should have 1 piece");
                FrameworkUnitTestAssertion.Assert(actualName == expectedName, $"Should be {actualName}, but got {expectedName}.");
                FrameworkUnitTestAssertion.Assert(actualPiece.ConverterName == converterName, $"Should be {converterName}, but got {actualPiece.ConverterName}.");
                FrameworkUnitTestAssertion.Assert(actualPiece.AsType == converterType, $"Should be {converterType}, but got {actualPiece.AsType}");

                // Setting both values to null and calling Update again clears the converter.
                actualPiece.ConverterName = null;
                actualPiece.AsType = null;
                sequenceSession = SequentialService.Instance.Update(userContext, sequenceSession.SessionId, actualPiece);
                FrameworkUnitTestAssertion.AssertIsNull(actualPiece.ConverterName, "ConverterName should be null");
                FrameworkUnitTestAssertion.AssertIsNull(actualPiece.AsType, "AsType should be null");

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// GetSubItems takes the id of any piece, not only the last one. Here it is asked for the
        /// middle "CurrentAccount" piece, whose children include AccountID even though the selected
        /// path ends at AllowedImpersonations.
        /// </summary>
        public void ShouldGetNextItemsForPenultItem()
        {
            SequentialServiceUtility.FlowStepEditing(userContext, FLOW_ID, STEP_ID, new[] { "Inputs", "name", "name__path" }, (_, session, __) =>
            {
                session = SequentialServiceUtility.SelectPath(userContext, session.SessionId, new []{ "Flow Data", "CurrentAccount", "AllowedImpersonations" });
                // First throws if no piece has this display name.
                var segment = session.Sequence.First(item => item.OriginalDataDescription.DisplayName == "CurrentAccount");
                var nextItems = SequentialService.Instance.GetSubItems(userContext, session.SessionId, segment.Id);
                var hasAccountId = nextItems.Any(item => item.Name == "AccountID");

                FrameworkUnitTestAssertion.Assert(hasAccountId, "Next Items should contains AccountID property");
                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Runs a stored flow directly through FlowEngine, without any editing session. An input of
        /// "YES" must produce true and "NO" must produce false.
        /// </summary>
        public void ShouldConvertStringToBool()
        {
            var flowId = "b1972c68-3f66-11e9-b223-f8633fd1a537";
            var flow = FlowEngine.GetFlow(flowId);

            // Each run passes a new Guid string as its last argument, and the input is given as a
            // "strings" array holding one value.
            var trackingData = FlowEngine.Start(flow, new FlowStateData(new DataPair("strings", new[] {"YES"})), false, Guid.NewGuid().ToString());
            // Reads the output value of the first result data item of the first result. The
            // as-cast to CompletedResult gives null if the run did not complete, and the following
            // member access then throws.
            var actual = (bool)(trackingData.Result as CompletedResult).Results.First().ResultData.First().OutputValue;

            FrameworkUnitTestAssertion.Assert(actual, "Should return true");

            var trackingDataForNO = FlowEngine.Start(flow, new FlowStateData(new DataPair("strings", new[] { "NO" })), false, Guid.NewGuid().ToString());
            var actualForNO = (bool)(trackingDataForNO.Result as CompletedResult).Results.First().ResultData.First().OutputValue;

            FrameworkUnitTestAssertion.Assert(!actualForNO, "Should return false");
        }

        /// <summary>
        /// Opens the result cell of a matrix rule, found by its x-axis and y-axis item ids, and
        /// selects the root item "input". The test only requires that selecting it completes
        /// without an exception.
        /// </summary>
        public void SelectInputForMatrixRuleResultCell()
        {
            var flowId = "a5c781db-9523-11ea-b84e-f8633fd1a537";
            var xAxisItemId = "44d11f68-8c32-49d7-9fd8-49cd488332f4+True";
            var yAxisItemId = "d93d9927-a8af-4f54-bff7-43bde2f7b44c+True";

            // The true argument and the callback's matrix rule session are passed through to the
            // helper, which opens the cell for editing.
            SequentialServiceUtility.MatrixRuleResultCellEditing(userContext, flowId, xAxisItemId, yAxisItemId, true, (matrixRuleSession, sequenceSession) =>
            {
                FrameworkUnitTestAssertion.Assert(sequenceSession.Sequence.Length == 0, $"Should be empty, but contains: {sequenceSession.Sequence.Length}");
                sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, new []{ "input" });

                return false; //without cancel operation;
            });
        }

        /// <summary>
        /// Starts sampling on the matrix rule session and fetches the sequence session again. The
        /// first next item must then resolve to "False", and the selected "input" piece must show
        /// the same value.
        /// </summary>
        public void ShouldShowResolvableValue_ForMatrixRuleResultCell_WhenSampling()
        {
            var flowId = "a5c781db-9523-11ea-b84e-f8633fd1a537";
            var xAxisItemId = "44d11f68-8c32-49d7-9fd8-49cd488332f4+True";
            var yAxisItemId = "d93d9927-a8af-4f54-bff7-43bde2f7b44c+True";

            SequentialServiceUtility.MatrixRuleResultCellEditing(userContext, flowId, xAxisItemId, yAxisItemId, true, (matrixRuleSession, sequenceSession) =>
            {
                MatrixRuleEditService.Instance.StartSampling(userContext, matrixRuleSession.SessionId, "9004a183-6d10-4b07-8694-e7d06d7e9338");
                sequenceSession = SequentialService.Instance.GetEditSession(userContext, sequenceSession.SessionId);
                FrameworkUnitTestAssertion.Assert(sequenceSession.Sequence.Length == 0, $"Should be empty, but contains: {sequenceSession.Sequence.Length}");

                // Reads index 0 directly, so it relies on "input" being the first offered next
                // item, since the piece selected below shows the same value.
                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.NextItems[0].ResolvedValue, "False");

                sequenceSession = SequentialServiceUtility.SelectPath(userContext, sequenceSession.SessionId, new[] { "input" });

                FrameworkUnitTestAssertion.AssertEqual(sequenceSession.Sequence[0].ResolvedValue, "False");
                
                return false; //without cancel operation;
            });
        }
    }
}

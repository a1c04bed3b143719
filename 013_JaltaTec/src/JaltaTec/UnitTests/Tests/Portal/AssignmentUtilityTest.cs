/*
 * Drives the portal's assignment URLs end to end against a live session. Setup logs in as the
 * admin user, switches the portal into unit-testing mode under a new test context ID, runs a flow
 * that creates an assignment, and stores that assignment's ID in a shared field. Most tests then
 * request the same assignment through both the H and the T portal paths. Each test checks either
 * the returned page for a marker or, for error cases, the message read back by token through
 * UnitTestController. TearDown removes the assignment, switches unit-testing mode off and logs
 * out, so Setup must run before any test and TearDown after.
 */
#define Debug

#define Release

using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using System.Web;

namespace JaltaTec.UnitTests.Tests.Portal
{
  /// <summary>
  /// The category attribute groups these tests under Assignment for the framework's test runner.
  /// </summary>
  [FrameworkUnitTestCategory("Assignment")]
  public class AssignmentUtilityTest : IUnitTest
  {
    /// <summary>
    /// Set in Setup from Helpers.GetBaseUrl, and the prefix of every request URL built in this
    /// class.
    /// </summary>
    private string portalBaseURL;

    /// <summary>
    /// Admin session created in Setup; its SessionValue goes into most URLs as sessionId so those
    /// requests run as this user, and TearDown logs it out.
    /// </summary>
    private SessionUserContext currentContext;

    private static Log log = new Log(typeof(AssignmentUtilityTest));

    /// <summary>
    /// Flow that Setup starts through the portal to create the assignment most tests work on.
    /// </summary>
    private const string ASSIGNMENT_FLOW_ID = "cace005d-90ba-11e4-ba62-902b34bb40db";

    /// <summary>
    /// Flow that TestResponseToAssignment starts to create a second assignment, which it then
    /// responds to by URL.
    /// </summary>
    private const string RESPONSE_FLOW_ID = "9978b0d8-90de-11e4-ba62-902b34bb40db";

    /// <summary>
    /// Stays empty unless Setup finds the assignment; the tests that use it check for empty first
    /// and report failure through AssignmentNotFoundMessage instead of sending requests.
    /// </summary>
    private string assignmentId = string.Empty;

    /// <summary>
    /// Passed to the portal when unit-testing mode is switched on, and later used as the key for
    /// every GetTokenValue lookup.
    /// </summary>
    private string testContextID;

    [UnitTestSetupMethod]
    public void Setup()
    {
      // Any exception here is only logged, so if it happens before assignmentId is set, the
      // dependent tests fall through to AssignmentNotFoundMessage rather than Setup failing.
      try
      {
        portalBaseURL = Utilities.Helpers.GetBaseUrl();
        // A new GUID on each Setup run, so token lookups use this run's context only.
        testContextID = Guid.NewGuid().ToString();
        // Get CurrentContext and SesssionID
        currentContext = Utilities.Helpers.LoginAndGetSessionUserContext();
        // Enable the Unittesting
        string baseURLWithOptions = string.Format("{0}/?UnitTesting=1&sessionID={1}&TestContextID={2}", portalBaseURL, currentContext.SessionValue, testContextID);
        // This request has to come before any assignment URL, because it is the only place
        // testContextID is passed to the portal, and the token-based asserts read values stored
        // under that ID.
        PortalURLTests.ExecuteGetWebRequestWithNoResponse(baseURLWithOptions);
        // Run Assignemnt
        string assignmentFlow = string.Format("{0}/H?FlowId={1}&sessionId={2}", portalBaseURL, ASSIGNMENT_FLOW_ID, currentContext.SessionValue);
        // Only the side effect matters here: starting the flow adds the assignment to the admin's
        // list, which is read next.
        PortalURLTests.ExecuteGetWebRequestWithNoResponse(assignmentFlow);
        // Get My Assignments
        var myAssignments = AssignmentService.Instance.GetMyAssignments((AbstractUserContext)currentContext);
        // Takes the first assignment whose entity name matches; with several matches the others
        // are ignored, and with none assignmentId stays empty.
        var as1 = myAssignments.FirstOrDefault(t => t.EntityName == "Decisions_Unit_Test_New_Assignment");
        if (as1 != null)
          assignmentId = as1.AssignmentId;
        string portalBaseUrl = Settings.GetSettings().PortalBaseUrl.TrimEnd('/');
      }
      catch (Exception)
      {
        // The exception itself is dropped and only this fixed message is logged at debug level.
        log.Debug("AssignmentId cannot be null");
      }
    }

    private void AssignmentNotFoundMessage()
    {
      // Shared fallback for every test that needs assignmentId but found it empty; it reports
      // through AssertAlways instead of sending requests.
      FrameworkUnitTestAssertion.AssertAlways("AssignmentId cannot be null");
    }

    // Verify an assignment is opened using AssignmentId
    public void TestAssignmentForAssignmentId()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // The same check runs first on the H path and then on the T path with identical
        // parameters.
        string assignmentURL = string.Format("{0}/H?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // Verify mobile
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Passes when the page contains the start of an id attribute beginning with
    /// RunAssignmentFromURL, compared case-insensitively; IndexOf returns -1 only when it is
    /// absent.
    /// </summary>
    private void AssertAssignmentTest(string assignmentURL)
    {
      string pageContent = PortalURLTests.MakeGetRequestAndGetResponse(assignmentURL);
      FrameworkUnitTestAssertion.Assert(pageContent.IndexOf("id=\"RunAssignmentFromURL", StringComparison.OrdinalIgnoreCase) > -1, "Fail : Assignment Form should rendered");
    }

    // Negative test for an invalid AssignmentId
    public void TestAssignmentForInvalidAssignmentId()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // In a query string the plus decodes to a space, which is why AssertInvalidAssignment
        // expects the text 'Invalid Document'. The guard above still requires a real assignmentId,
        // although this URL does not use it.
        string assignmentURL = string.Format("{0}/H?AssignmentId={1}&sessionId={2}", portalBaseURL, "Invalid+Document", currentContext.SessionValue);
        AssertInvalidAssignment(assignmentURL);
        // verify mobile
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&sessionId={2}", portalBaseURL, "Invalid+Document", currentContext.SessionValue);
        AssertInvalidAssignment(assignmentURL);
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// The response body is not read; the error text is taken from the ASSIGNMENT_DOES_NOT_EXISTS
    /// token stored for testContextID, so this depends on Setup having enabled unit-testing mode.
    /// </summary>
    private void AssertInvalidAssignment(string assignmentURL)
    {
      PortalURLTests.ExecuteGetWebRequestWithNoResponse(assignmentURL);
      string pageContent = UnitTestController.GetTokenValue(testContextID, "ASSIGNMENT_DOES_NOT_EXISTS");
      FrameworkUnitTestAssertion.Assert(pageContent.IndexOf("Assignment 'Invalid Document' does not exist", StringComparison.OrdinalIgnoreCase) > -1, "Fail : Invalid assignment does not exists");
    }

    //Security OptionCheck
    public void TestAssignmentForSecurityOption()
    {
      // Fetched before the guard and URL-encoded so that characters such as plus or slash keep
      // their value as the authId query parameter.
      string authenticationId = AccountService.Instance.GetAuthenticationId((AbstractUserContext)currentContext);
      authenticationId = HttpUtility.UrlEncode(authenticationId);
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // Three ways of identifying the caller are tried on each path (session only, userID and
        // password, authId), and each must still render the form.
        string assignmentURL = string.Format("{0}/H?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // User ID and Password
        assignmentURL = string.Format("{0}/H?AssignmentId={1}&userID=admin@company.example&password=admin&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // Auth ID
        assignmentURL = string.Format("{0}/H?AssignmentId={1}&authId={2}&sessionId={3}", portalBaseURL, assignmentId, authenticationId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // Verify mobile
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // User ID and Password
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&userID=admin@company.example&password=admin&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
        // Auth ID
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&authId={2}&sessionId={3}", portalBaseURL, assignmentId, authenticationId, currentContext.SessionValue);
        AssertAssignmentTest(assignmentURL);
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    //check_with_chrome_setting
    public void TestAssignmentForChromeSetting()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // Verify normal page
        string assignmentURL = string.Format("{0}/H?AssignmentId={1}&chrome=Small&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertChromeSettingForAssignment(assignmentURL);
        // Verify mobile
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&chrome=Small&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertChromeSettingForAssignment(assignmentURL);
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Passes when any class attribute starts with form-host-header-holder, compared
    /// case-insensitively.
    /// </summary>
    private void AssertChromeSettingForAssignment(string assignmentURL)
    {
      string pageContent = PortalURLTests.MakeGetRequestAndGetResponse(assignmentURL);
      FrameworkUnitTestAssertion.Assert(pageContent.IndexOf("class=\"form-host-header-holder", StringComparison.OrdinalIgnoreCase) > -1, "Fail : Page header should be rendered");
    }

    //check_with_not_equal_login
    public void TestAssignmentForInvalidUser()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // Fresh account from the helper; the finally block deletes it whether the asserts pass,
        // fail or throw.
        Account newAccount = Utilities.Helpers.GetNewAccount();
        try
        {
          // Verify hosted page
          string assignmentURL = portalBaseURL + "/H?AssignmentId=" + assignmentId + "&userID=" + newAccount.EmailAddress + "&password=decisions";
          AssertAssignmentForInvalidUser(assignmentURL, newAccount);
          // verify mobile
          assignmentURL = portalBaseURL + "/T?AssignmentId=" + assignmentId + "&userID=" + newAccount.EmailAddress + "&password=decisions";
          AssertAssignmentForInvalidUser(assignmentURL, newAccount);
        }
        catch (Exception ex)
        {
          // An exception is turned into a failed assertion that carries its message, so it is
          // reported as a test failure.
          FrameworkUnitTestAssertion.Assert(false, "Fail : Error - {0}.", ex.Message);
        }
        finally
        {
          ORM<Account> accountORM = new ORM<Account>();
          accountORM.Delete(newAccount);
        }
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Uses Contains, which is case-sensitive, unlike the IndexOf checks with OrdinalIgnoreCase in
    /// the other helpers.
    /// </summary>
    private void AssertAssignmentForInvalidUser(string assignmentURL, Account newAccount)
    {
      string pageContent = PortalURLTests.MakeGetRequestAndGetResponse(assignmentURL);
      FrameworkUnitTestAssertion.Assert(pageContent.Contains("Decisions_Unit_Test_New_Assignment : assignment was not assigned to you"), "Fail: Assignment gets assigned to invalid user: " + newAccount.EmailAddress + " ");
    }

    public void TestLeasedAssignment()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        Account newAccount = Utilities.Helpers.GetNewAccount();
        // Declared null outside the try so the finally block can still refer to it if
        // GetSessionUserContext throws.
        SessionUserContext leaseUsercurrentContext = null;
        try
        {
          // Logs in as the new account and adds the assignment for that account by AccountID, so
          // both the admin and the new user now hold it.
          leaseUsercurrentContext = AccountService.Instance.GetSessionUserContext(newAccount.EmailAddress, "decisions");
          AssignmentService.Instance.AddAssignmentForUser(leaseUsercurrentContext,assignmentId, newAccount.AccountID, UserIdentifierType.AccountID);
          // Verify Hosted page assignmnet should not get leased
          string assignmentURL = string.Format("{0}/H?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
          // The URL uses the admin's session; AssertLeasedAssignment then retries as the new user
          // on the same path, selected by the "H" or "T" argument.
          AssertLeasedAssignment(assignmentURL, newAccount.EmailAddress, "H");
          // Verify mobile assignmnet should not get leased
          assignmentURL = string.Format("{0}/T?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
          AssertLeasedAssignment(assignmentURL, newAccount.EmailAddress, "T");
        }
        catch (Exception ex)
        {
          FrameworkUnitTestAssertion.Assert(false, "Fail : Error - {0}", ex.Message);
        }
        finally
        {
          if (newAccount != null)
            AccountService.Instance.Logout(leaseUsercurrentContext);
          ORM<Account> accountORM = new ORM<Account>();
          accountORM.Delete(newAccount);
        }
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Order matters. The first request opens the assignment as the admin through the given session
    /// URL. The second opens the same path as the new user by userID and password. The
    /// ASSIGNMENT_LEASED token must then name the admin account as the lease holder.
    /// </summary>
    private void AssertLeasedAssignment(string assignmentURL, string newUserEmailAddress, string URLType)
    {
      // To release lease  for completeation
      PortalURLTests.ExecuteGetWebRequestWithNoResponse(assignmentURL);
      // Verify page as the new user
      assignmentURL = string.Format("{0}/{1}?AssignmentId={2}&userID={3}&password=decisions", portalBaseURL, URLType, assignmentId, newUserEmailAddress);
      PortalURLTests.ExecuteGetWebRequestWithNoResponse(assignmentURL);
      string pageContent = UnitTestController.GetTokenValue(testContextID, "ASSIGNMENT_LEASED");
      FrameworkUnitTestAssertion.Assert(pageContent.IndexOf("Decisions_Unit_Test_New_Assignment : assignment is leased by admin@company.example", StringComparison.OrdinalIgnoreCase) > -1, "Fail : An assignment is leased by admin@company.example");
    }

    //check_with_already_completed_task
    //Hosted Flow
    public void TestAlreadycompleted()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // The assignment is completed through the service before any request, so both the H and
        // the T request are expected to produce the already-completed message.
        AssignmentService.Instance.CompleteAssignment(currentContext, assignmentId);
        // Verify Hosted page
        string assignmentURL = string.Format("{0}/H?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertCompletedAssignment(assignmentURL);
        // Verify mobile
        assignmentURL = string.Format("{0}/T?AssignmentId={1}&sessionId={2}", portalBaseURL, assignmentId, currentContext.SessionValue);
        AssertCompletedAssignment(assignmentURL);
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Works like AssertInvalidAssignment, but reads the ASSIGNMENT_ALREADY_COMPLETED token for
    /// testContextID.
    /// </summary>
    private void AssertCompletedAssignment(string assignmentURL)
    {
      PortalURLTests.ExecuteGetWebRequestWithNoResponse(assignmentURL);
      string pageContent = UnitTestController.GetTokenValue(testContextID, "ASSIGNMENT_ALREADY_COMPLETED");
      FrameworkUnitTestAssertion.Assert(pageContent.IndexOf("Decisions_Unit_Test_New_Assignment : assignment is already completed", StringComparison.OrdinalIgnoreCase) > -1, "Fail : Assignment is already completed");
    }

    //Response Event
    //Hosted flow Mobile flow , Process one response to another
    public void TestResponseToAssignment()
    {
      if (!string.IsNullOrEmpty(assignmentId))
      {
        // To Response For one Asisgnment to approved
        string cacheclearurl = string.Format("{0}/H?FlowId={1}&sessionId={2}", portalBaseURL, RESPONSE_FLOW_ID, currentContext.SessionValue);
        // A local variable separate from the assignmentId field; it stays empty if the lookup
        // fails, and finally then passes the empty value to RemoveAssignment.
        string assignmentID = string.Empty;


        try
        {
          PortalURLTests.ExecuteGetWebRequestWithNoResponse(cacheclearurl);
          // Get My Assignments
          var myAssignments = AssignmentService.Instance.GetMyAssignments((AbstractUserContext)currentContext);
          var as1 = myAssignments.FirstOrDefault(t => t.EntityName == "Decisions_Unit_Test_Response_Job");
          // When nothing matches, as1 is null and reading AssignmentId throws; the catch below
          // reports that as a failure.
          assignmentID = as1.AssignmentId;
          // Verify Hosted page
          string assignmentURL = string.Format("{0}/H?action=Respond&assignmentId={1}&responseName=Approved&sessionId={2}", portalBaseURL, assignmentID, currentContext.SessionValue);
          string pageContent = PortalURLTests.MakeGetRequestAndGetResponse(assignmentURL);
          string expectedValue = "The response 'Approved' processed for task 'Decisions_Unit_Test_Response_Job'";
          FrameworkUnitTestAssertion.Assert(pageContent.IndexOf(expectedValue, StringComparison.OrdinalIgnoreCase) > -1, "Fail : Approved response page should be open");
        }
        catch (Exception ex)
        {
          FrameworkUnitTestAssertion.Assert(false, "Fail : Error {0}", ex.Message);
        }
        finally
        {
          // Removes the account links and the record of the response assignment, not the Setup
          // assignment.
          RemoveAssignment(assignmentID);
        }
      }
      else
      {
        AssignmentNotFoundMessage();
      }
    }

    /// <summary>
    /// Sets the admin's UserIdentifier to a fixed value, starts a flow that receives both the
    /// admin's and the new user's identifiers, and then checks two things. The assignment must be
    /// in the new user's current assignments, and the admin account must be listed as excluded from
    /// it.
    /// </summary>
    public void UserIdentifierForAssignmentSetup()
    {
      Account adminAccount = AccountService.Instance.GetByID((AbstractUserContext)currentContext, "ADMINISTRATOR ACCOUNT");
      Account newAccount = Utilities.Helpers.GetNewAccount();
      ORM<Account> accountORM = new ORM<Account>();
      string flowGuid = "4cc8c44c-6cca-11ea-aa18-408d5c973c5c";
      string assignmentName = "UITestAssignment";
      // Starts empty and holds the admin's original identifier, which finally writes back.
      string origUserIdentifier = string.Empty;

      try
      {
        // Saved before the change so that finally restores and stores it even if a later step
        // fails.
        origUserIdentifier = adminAccount.UserIdentifier;
        adminAccount.UserIdentifier = "admin";
        accountORM.Store(adminAccount);
        var dataPairs = new DataPair[] {
                    new DataPair("adminUserIdentifier", adminAccount.UserIdentifier),
                    new DataPair("newUserIdentifier", newAccount.UserIdentifier)
                };

        // Started directly through FlowEngine rather than by portal URL; the data pairs pass both
        // identifiers under the names the flow reads.
        FlowEngine.Start(flowGuid, dataPairs);

        // Queries run as the new user by email and password instead of through a session.
        var newUserContext = new PasswordCredentialsUserContext
        {
          UserID = newAccount.EmailAddress,
          Password = newAccount.GetPassword(newAccount)
        };

        //assignment should get assigned to new user
        var assignment = AssignmentService.Instance.GetMyCurrentAssignments(newUserContext).FirstOrDefault(s => s.EntityName == assignmentName);
        FrameworkUnitTestAssertion.AssertNotNull(assignment, "Fail: Assignment should get assigned to the user: " + newAccount.EmailAddress + " with User Identifier: " + newAccount.UserIdentifier);

        //user should be excluded
        var excludedAssignment = TorveNor.ServiceLayer.Services.Assignments.Exclude.ExcludeAssignmentHelper.GetExcludedAssignmentsForAccount(adminAccount.AccountID)
               .FirstOrDefault(s => s.EntityName == assignmentName);

        FrameworkUnitTestAssertion.AssertNotNull(excludedAssignment, "Assignment should be returned as excluded for " + adminAccount.EmailAddress);

        FrameworkUnitTestAssertion.Assert(TorveNor.ServiceLayer.Services.Assignments.Exclude.ExcludeAssignmentHelper.IsAccountExcluded(excludedAssignment, adminAccount.AccountID), "User " + adminAccount.EmailAddress + " should be excluded");

      }
      finally
      {
        adminAccount.UserIdentifier = origUserIdentifier;
        accountORM.Store(adminAccount);
        ORM<Assignment> assignmentORM = new ORM<Assignment>();
        // Deletes every assignment whose entity_name equals the name, not only the one created in
        // this run.
        assignmentORM.Delete(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, assignmentName) });
        accountORM.Delete(newAccount);
      }

    }

    public void TestAssignmentForGroup()
    {
      // The same flow and entity name are used by both group tests.
      string flowGuid = "2ad7b096-43fd-11e9-a39c-902b34bb47a3";
      string Assignment_Name = "Unit_Test_New_Assignment";
      string assignmentID = string.Empty;

      try
      {
        // No input data pairs are passed to the flow.
        TorveNor.Design.Flow.FlowEngine.Start(flowGuid, null);

        // get myAssignments for Administrator
        var myAssignments = AssignmentService.Instance.GetMyAssignments((AbstractUserContext)currentContext);
        var assignment = myAssignments.FirstOrDefault(t => t.EntityName == Assignment_Name);
        // Reads AssignmentId before the assertion below, so with no match this line throws first;
        // finally still runs the cleanup.
        assignmentID = assignment.AssignmentId;

        FrameworkUnitTestAssertion.Assert(assignment != null, "Assigment should be assigned to Administrator group");
      }
      finally
      {
        RemoveGroupAssignment(assignmentID);
      }
    }

    public void TestAssignmentForInvalidGroup()
    {
      string flowGuid = "2ad7b096-43fd-11e9-a39c-902b34bb47a3";
      string Assignment_Name = "Unit_Test_New_Assignment";

      Account newAccount = Utilities.Helpers.GetNewAccount();
      string assignmentID = string.Empty;
      try
      {
        // Queries run as the admin by fixed credentials rather than through currentContext's
        // session.
        AbstractUserContext assignUserContext = new PasswordCredentialsUserContext
        {
          UserID = "admin@company.example",
          Password = "admin"
        };

        TorveNor.Design.Flow.FlowEngine.Start(flowGuid, null);

        // get myAssignments for Administrator
        var myAssignments = AssignmentService.Instance.GetMyAssignments(assignUserContext);
        var assignment = myAssignments.FirstOrDefault(t => t.EntityName == Assignment_Name);
        assignmentID = assignment.AssignmentId;

        FrameworkUnitTestAssertion.Assert(assignment != null, "Assigment should be assigned to Administrator group");

        AbstractUserContext unitTestUserContext = new PasswordCredentialsUserContext
        {
          UserID = newAccount.EmailAddress,
          Password = newAccount.GetPassword(newAccount)
        };
        // get my Assignments for new user who is not the member of the Administrator group
        // Assignment created above should not be retuned in user's assignment list.
        assignment = AssignmentService.Instance.GetMyAssignments(unitTestUserContext).FirstOrDefault(t => t.EntityName == Assignment_Name);
        FrameworkUnitTestAssertion.Assert(assignment == null, "Assigment should not assigned to Invalid group");
      }
      finally
      {
        // The account is deleted before the group assignment records are removed.
        ORM<Account> accountORM = new ORM<Account>();
        accountORM.Delete(newAccount);
        RemoveGroupAssignment(assignmentID);
      }
    }

    /// <summary>
    /// Fetches every AssignedToAccount row for the ID and deletes them one by one, then deletes the
    /// Assignment record itself by type and ID through the same ORM instance.
    /// </summary>
    private void RemoveAssignment(string assignmentID)
    {
      ORM<AssignedToAccount> assignedToAccountOrm = new ORM<AssignedToAccount>();
      AssignedToAccount[] assignedToAccounts = assignedToAccountOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) });
      foreach (AssignedToAccount tempAssignedToAccount in assignedToAccounts)
      {
        assignedToAccountOrm.Delete(tempAssignedToAccount);
      }
      assignedToAccountOrm.Delete(typeof(Assignment), assignmentID);
    }

    /// <summary>
    /// Same steps as RemoveAssignment, but for AssignedToGroup rows, as used by the group tests.
    /// </summary>
    private void RemoveGroupAssignment(string assignmentID)
    {
      ORM<AssignedToGroup> AssignedToGroupsOrm = new ORM<AssignedToGroup>();
      AssignedToGroup[] AssignedToGroups = AssignedToGroupsOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) });
      foreach (AssignedToGroup tempAssignedToGroup in AssignedToGroups)
      {
        AssignedToGroupsOrm.Delete(tempAssignedToGroup);
      }
      AssignedToGroupsOrm.Delete(typeof(Assignment), assignmentID);
    }

    /// <summary>
    /// Removes records for the assignmentId field, which may still be empty if Setup did not find
    /// the assignment. It then turns unit-testing mode off without a TestContextID and logs out
    /// last, because the previous request still needs the session value.
    /// </summary>
    [UnitTestTeardownMethod]
    public void TearDown()
    {
      // Remove all leased assignments
      RemoveAssignment(assignmentId);
      // Disable the UnitTesting
      string baseURLWithOptions = string.Format("{0}/?UnitTesting=0&sessionID={1}", portalBaseURL, currentContext.SessionValue);
      PortalURLTests.ExecuteGetWebRequestWithNoResponse(baseURLWithOptions);
      AccountService.Instance.Logout(currentContext);
    }
  }
}

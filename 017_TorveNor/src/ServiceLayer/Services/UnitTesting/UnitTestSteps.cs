/*
 * Flow steps, registered under "Testing", that run or list unit tests for flows, rules and
 * designer folders on behalf of the current user. The single-target methods delegate directly to
 * UnitTestService. The folder methods walk a folder's ElementRegistration entries and, when asked,
 * recurse into subfolders. ExecuteUnitTestsForDesignerFolderAndStore wraps its run in
 * FlowEngine.StartUnitTesting and EndUnitTesting, then sends a completion notification and a
 * report-refresh event to the user's account. GetUnitTestsForDesignerFolder executes nothing and
 * builds its results from the state already stored on each test.
 */
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    [AutoRegisterMethodsOnClass(true, "Testing")]
    public static class UnitTestSteps
    {
        public static UnitTestResult[] ExecuteUnitTestsForFlow(string flowId)
        {
            return UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), flowId, false);
        }

        public static UnitTestResult[] ExecuteUnitTestsForRule(string ruleId)
        {
            return UnitTestService.Instance.ExecuteUnitTestsForRule(UserContextHolder.GetCurrent(), ruleId, false);
        }

        public static UnitTestResult[] ExecuteUnitTestsForDesignerFolder(string folderId)
        {
            return UnitTestService.Instance.ExecuteUnitTestsForDesignerFolder(UserContextHolder.GetCurrent(), folderId: folderId);
        }
        public static void ExecuteUnitTestsForDesignerFolderAndStore(string folderId, bool includeSubFolders)
        {
            AbstractUserContext user = UserContextHolder.GetCurrent();
            // Results are gathered between StartUnitTesting and EndUnitTesting; the completion
            // notification goes out before EndUnitTesting, the report refresh after it.
            FlowEngine.StartUnitTesting();
            List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult> results = ExecuteUnitTestsForFolder(user, folderId, includeSubFolders);
            UnitTestHelper.SendTestCompleteNotificationForElementRegistration("Running UnitTest For Folder", results);
            FlowEngine.EndUnitTesting(); 
            string accountId = user.GetAccount().AccountID;
            string messageId = RefreshReportMessage.ReportRefreshEventId;
            // Reuses the general report-refresh event id, but the by-keys payload limits the
            // refresh to the unit-test report key.
            RefreshReportByKeysMessage refreshReportby = new RefreshReportByKeysMessage();
            refreshReportby.Keys = new string[] { UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY };
            ClientEventsService.SendEvent(accountId, messageId, refreshReportby);
        }
        /// <summary>
        /// Collects results depth-first: first the folder's own element registrations, then each
        /// qualifying subfolder in enumeration order, with includeSubFolders passed on unchanged so
        /// the recursion reaches every depth.
        /// </summary>
        private static List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult> ExecuteUnitTestsForFolder(AbstractUserContext userContext, string folderId, bool includeSubFolders)
        {
            List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult> allResults = new List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult>();
            ElementRegistration [] elementRegistrations = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId);
            
            foreach (var elementRegistration in elementRegistrations)
            {
                allResults.AddRange(UnitTestHelper.ExecuteAllUnitTestForElementRegistration(userContext, elementRegistration).ToArray());
            }

            if (includeSubFolders)
            {
                Folder.Folder[] subFolders = Folder.Folder.GetEntitiesInFolder<Folder.Folder>(folderId);

                if (subFolders != null && subFolders.Any())
                {
                    // Only subfolders whose behavior is DesignerProjectFolder are descended into;
                    // others and everything below them are skipped.
                    foreach (var folder in subFolders.Where(s => s.GetFolderBehavior() is DesignerProjectFolder))
                    {
                        allResults.AddRange(ExecuteUnitTestsForFolder(userContext, folder.FolderID, includeSubFolders));
                    }
                }
            }
            return allResults;
        }

        /// <summary>
        /// Unlike ExecuteUnitTestsForFolder, this recursion visits every subfolder whatever its
        /// folder behavior, and returns the folder's own results before those of its subfolders.
        /// </summary>
        public static UnitTestResult[] GetUnitTestsForDesignerFolder(string folderId, bool includeSubFolders)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();

            ElementRegistration[] elementRegistrations = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId);
            List<UnitTestResult> results = new List<UnitTestResult>();
            foreach (ElementRegistration elementRegistration in elementRegistrations)
            {
                UnitTest[] unitTestForElement = new UnitTest[] { };
                // A registration marked Rule is read through RuleDebugService even if it is also
                // marked Flow, and one marked neither yields no tests. IsFlow below follows the
                // same rule: it is true only when Flow is present without Rule.
                if(elementRegistration.ElementAttribute.Contains(ElementType.Rule))
                {
                    unitTestForElement = RuleDebugService.Instance.GetUnitTestsForRule(userContext, elementRegistration.ComponentRegistrationId);
                }else if(elementRegistration.ElementAttribute.Contains(ElementType.Flow))
                {
                    unitTestForElement = FlowDebugService.Instance.GetUnitTestsForFlow(userContext, elementRegistration.ComponentRegistrationId);
                }
                foreach (UnitTest unitTest in unitTestForElement)
                {
                    AbstractUnitTestData testData = unitTest.UnitTestData as AbstractUnitTestData;
                    // A test whose UnitTestData is not an AbstractUnitTestData is skipped and
                    // produces no result row.
                    if(testData != null)
                    {
                        // LastExecutedOn comes from the test's ModifiedDate, and State and
                        // ResultType from its stored values, so each row reports the last saved
                        // outcome rather than a new run.
                        UnitTestResult result = new UnitTestResult()
                        {
                            IsFlow = !elementRegistration.ElementAttribute.Contains(ElementType.Rule) && elementRegistration.ElementAttribute.Contains(ElementType.Flow),
                            TargetId = elementRegistration.ComponentRegistrationId,
                            TargetName = elementRegistration.Name,
                            UnitTestId = unitTest.Id,
                            UnitTestName = unitTest.DisplayName,
                            ExceptionDetails = testData.Details,
                            LastExecutedOn = unitTest.ModifiedDate,
                            State = unitTest.State,
                            ResultType = unitTest.TestResult.Result
                        };
                        results.Add(result);
                    }
                }
            }
            if (includeSubFolders)
            {
                Folder.Folder[] subFolders = Folder.Folder.GetEntitiesInFolder<Folder.Folder>(folderId);

                if(subFolders != null && subFolders.Any())
                {
                    foreach(Folder.Folder folder in subFolders)
                    {
                        UnitTestResult[] subResult = GetUnitTestsForDesignerFolder(folder.FolderID, includeSubFolders);

                        if (subResult.Any())
                        {
                            results.AddRange(subResult);
                        }
                    }
                }
            }
            return results.ToArray();
        }
    }
}

/*
 * Supplies the actions, pages and one-time setup for a folder that runs the unit tests attached to
 * element registrations. The actions bar offers three ways to run tests: every registration that
 * has a UnitTest, a chosen set of registrations, or the tested registrations of chosen modules.
 * The choice lists for the last two are built when the actions are requested. Each run path
 * fetches an ElementRegistration through the ORM, executes its tests with UnitTestHelper and sends
 * a completion notification for that registration, then sends one report-refresh event to the
 * calling account. Initialize stores the folder record when it does not exist yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using RenroNix;

namespace TorveNor.Design.ElementRegistrationUnitTest
{
    public class ElementRegistationUnitTestFolderBehavior : DefaultFolderBehavior, IInitializable
    {
        /// <summary>
        /// Builds the three run actions, then keeps only the navigation actions from the proposed
        /// list. The selection lists for the two multi-selection actions are computed here, when
        /// the actions are requested.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            string IconCategory = "Run Tests";
            // All three run actions share one icon category and refresh the owning folder after
            // they finish.
            var actions = new List<BaseActionType>()
           {
               new YesNoAction("Run All Tests", "", IconCategory,new InvokeServiceMethod((userContext,id)=>{
                   this.RunAllTests(userContext,id);
               }),"Run All UnitTests", "Run all the unittests?")
               {
                   DisplayType = ActionDisplayType.Primary,
                   RefreshScope = ActionRefreshScope.OwningFolder,
               },
               new AddObjectMultiSelectionAction("By Flow/Rule",null, IconCategory,
                   new InvokeServiceParamMethod<object[]>((userContext, id, value)=>{this.RunTestForElementRegistrations(userContext,id,value);}),
                   MakeMultiSelectionType.CheckedListBox,IconCategory, "Tests Names",new string[0], this.GetElementRegistrationNames())
               {
                   ProcessButtonText="Run",
                   DisplayType = ActionDisplayType.Primary,
                   RefreshScope = ActionRefreshScope.OwningFolder,
               },
               new AddStringMultiSelectionAction("By Project", null, IconCategory,
                   new InvokeServiceParamMethod<string[]>((userContext, id, value)=>{this.RunTestByProject(userContext,id,value);}),
                   MakeMultiSelectionType.CheckedListBox,IconCategory, "Category Names",new string[0], this.GetAllTheProjects())
               {
                   ProcessButtonText="Run",
                   DisplayType = ActionDisplayType.Primary,
                   RefreshScope = ActionRefreshScope.OwningFolder,
               },
           };
            // From the proposed actions, only NavigateToFolderAction entries survive, and they are
            // appended after the run actions.
            actions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            return actions.ToArray();
        }

        public override PortalActionsBarVisibility DefaultActionsVisibility {
            get {
                return PortalActionsBarVisibility.Collapse;
            }
        }

        /// <summary>
        /// Lists the module names holding at least one ElementRegistration with a UnitTest, using
        /// the module-resource and UnitTest caches. For example, if modules A and B both hold
        /// registrations but only B's have tests, the result is just B; Distinct collapses a module
        /// with several tested registrations to one entry.
        /// </summary>
        private string[] GetAllTheProjects()
        {
            var all= EntityCache<ModuleResource>.GetCache().FindAll(er => er.TypeName==typeof(ElementRegistration).FullName);
            var unitTestReports = EntityCache<UnitTest>.GetCache().AllEntities;
            return all.Where(m => unitTestReports.Any(a => a.ForElementRegistrationId == m.EntityId)).Select(d => d.ModuleName).Distinct().ToArray();
        }
        /// <summary>
        /// Runs the tests of every tested registration in the selected modules. A null or empty
        /// selection does nothing, not even the refresh event.
        /// </summary>
        private void RunTestByProject(AbstractUserContext usercontext, string entityid, string[] answer)
        {
            if(answer!=null && answer.Length>0)
            {
                var all= EntityCache<ModuleResource>.GetCache().FindAll(er => er.TypeName==typeof(ElementRegistration).FullName && answer.Contains(er.ModuleName));
                var unitTestReports = EntityCache<UnitTest>.GetCache().AllEntities;
                // Module resources whose registration has no UnitTest are dropped here, so
                // untested registrations are never fetched.
                var ids= all.Where(m => unitTestReports.Any(a => a.ForElementRegistrationId == m.EntityId)).Select(s => s.EntityId);
                var orm = new ORM<ElementRegistration>();
                foreach(var id in ids)
                {
                    var al=orm.Fetch(id);
                    // A registration id with no stored registration is skipped.
                    if(al!=null)
                    {
                        var results = UnitTestHelper.ExecuteAllUnitTestForElementRegistration(usercontext,al);
                        UnitTestHelper.SendTestCompleteNotificationForElementRegistration(al.EntityName,results);
                    }
                }
                // One refresh event is sent after the whole batch, keyed to the unit-test report
                // and addressed only to the calling account.
                var userId = usercontext.GetAccount().AccountID;
                var refreshReportMsg = new RefreshReportByKeysMessage()
                {
                    Keys = new string[]{ UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY}
                };
                ClientEventsService.SendEvent(userId, RefreshReportMessage.ReportRefreshEventId, refreshReportMsg);
            }
        }

        /// <summary>
        /// Runs tests for each distinct registration id referenced by a cached UnitTest, regardless
        /// of module. The refresh event is sent even when no tests exist.
        /// </summary>
        private void RunAllTests(AbstractUserContext userContext, string id)
        {
            var orm = new ORM<ElementRegistration>();
            var all = EntityCache<UnitTest>.GetCache().AllEntities.Select(s => s.ForElementRegistrationId).Distinct();
            foreach(var al in all)
            {
                var e = orm.Fetch(al);
                if(e != null)
                {
                    // Tests execute under the context returned by UserContextHolder, while the
                    // refresh below goes to the account of the userContext parameter.
                    var results = UnitTestHelper.ExecuteAllUnitTestForElementRegistration(UserContextHolder.GetCurrent(),e);
                    UnitTestHelper.SendTestCompleteNotificationForElementRegistration(e.EntityName,results);
                }
            }
            var userId = userContext.GetAccount().AccountID;
            var refreshReportMsg = new RefreshReportByKeysMessage()
            {
                Keys = new string[]{ UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY}
            };
            ClientEventsService.SendEvent(userId, RefreshReportMessage.ReportRefreshEventId, refreshReportMsg);
        }
        /// <summary>
        /// Handles the multi-selection answer: each item that is an ActionSelectionItem supplies a
        /// registration id to run. Items of other types, and ids with no stored registration, are
        /// skipped.
        /// </summary>
        void RunTestForElementRegistrations(AbstractUserContext usercontext, string entityid, object[] answer)
        {
            if (answer != null && answer.Length > 0)
            {
                foreach (var choose in answer)
                {
                    var radio = choose as ActionSelectionItem;
                    if (radio != null)
                    {
                        var orm = new ORM<ElementRegistration>();
                        var registration = orm.Fetch(radio.Id);
                        if (registration == null)
                        {
                            continue;
                        }
                        var results= UnitTestHelper.ExecuteAllUnitTestForElementRegistration(usercontext,registration);
                        UnitTestHelper.SendTestCompleteNotificationForElementRegistration(registration.EntityName,results);
                    }
                }
                var userId = usercontext.GetAccount().AccountID;
                var refreshReportMsg = new RefreshReportByKeysMessage()
                {
                    Keys = new string[]{ UnitTestHelper.UNIT_TEST_REPORT_REFRESH_KEY}
                };
                ClientEventsService.SendEvent(userId, RefreshReportMessage.ReportRefreshEventId, refreshReportMsg);
            }
        }

        /// <summary>
        /// Builds the pick list for the By Flow/Rule action by querying the registrations that have
        /// at least one UnitTest, sorted by entity name. The inner join on
        /// ut.for_element_registration_id = er.component_registration_id removes untested
        /// registrations, and only the registration columns are selected.
        /// </summary>
        private ActionSelectionItem[] GetElementRegistrationNames()
        {
            var erTable = new TorveNor.Data.ORMapper.CompositeSelectStatement.TableDefinition("element_registration", "er");
            var fooTable = new TorveNor.Data.ORMapper.CompositeSelectStatement.TableDefinition(TorveNor.Data.ORMapper.ORMEntityAttribute.Of(typeof(UnitTest)).GetTableName(typeof(UnitTest)), "ut");
            fooTable.AllFields = false;
            erTable.AllFields = true;
            var composite = new TorveNor.Data.ORMapper.CompositeSelectStatement(erTable);
            composite.JoinList.Add(
                new TorveNor.Data.ORMapper.CompositeSelectStatement.JoinDefinition(TorveNor.Data.ORMapper.CompositeSelectStatement.JoinType.InnerJoin, fooTable, new TorveNor.Data.ORMapper.AndWhereSet(new TorveNor.Data.ORMapper.FieldToFieldWhereCondition("ut.for_element_registration_id", "er.component_registration_id", TorveNor.Data.ORMapper.QueryMatchType.Equals)))

            );

            // Without this, a registration with several tests would appear once for each joined
            // test row.
            composite.Distinct=true;

            composite.OrderBy.Add("er.entity_name",TorveNor.Data.ORMapper.ORMResultOrder.Ascending);

            var orm = new ORM<ElementRegistration>();

            // Each item carries the component registration id, which
            // RunTestForElementRegistrations later passes to the ORM Fetch.
            return orm.Fetch(composite).Select(s => new ActionSelectionItem(){ DisplayText=s.EntityName, Id=s.ComponentRegistrationId }).Distinct().ToArray();
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "All Unit Tests";
        }
        /// <summary>
        /// Appends a portal page to the base pages; its name matches the one GetDefaultPageName
        /// returns.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            var baseViews = base.GetViewPages(folder);
            return baseViews.Concat(new ViewPageData[]{ new SilverlightPortalPage("All Unit Tests", 1, null, "b52cf26e-91cf-11ea-9db5-e0d55eedff64")
            {
                DisplayType=new DisplayType[]{DisplayType.Html,DisplayType.HtmlWithSilverlight,DisplayType.Silverlight},
            } }).ToArray();
        }

        /// <summary>
        /// Creates the folder under the flow management folder. Because it first fetches the fixed
        /// folder id, repeated calls leave an existing folder untouched. FolderBehaviorType points
        /// the folder back at this class.
        /// </summary>
        public void Initialize()
        {
            var orm = new ORM<Folder>();
            if(orm.Fetch("ELEMENT-REGISTRATION-UNIT-TEST-FOLDER")==null)
            {
                var folder = new Folder(){ EntityFolderID="FLOW MANAGEMENT FOLDER", FolderID="ELEMENT-REGISTRATION-UNIT-TEST-FOLDER", EntityName="Unit Test Management", FolderBehaviorType = this.GetType().FullName};
                folder.Store();
            }
        }


    }
}

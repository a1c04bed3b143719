/*
 * Integration tests that run against live services and the database: two check which actions the
 * action services return for flow execution extensions, and two check how folder entity data
 * structures are created. The flow tests start flows by fixed GUIDs, then query report, folder and
 * action services under the current user or a newly created account whose folder permissions are
 * granted step by step. The folder entity tests first remove any structure and table left from an
 * earlier run, then create structures under the shared test namespace and data structures folder,
 * assert on the result, and clean up again.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Actions;
using MyFolder = global::TorveNor.ServiceLayer.Services.Folder.Folder;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {


        public void TestActionsForFlowExecutionExtension()
        {
            // Starts the flow with this fixed GUID and empty state data before the report is
            // built, so the report and action lookups below run after that flow has started.
            String token = FlowEngine.Start(FlowEngine.GetFlow("42e34d47-deab-11e4-abdc-fbc6fb4500c3"), new TorveNor.Design.Flow.Mapping.FlowStateData());

            ReportViewService viewService = new ReportViewService();
            // Builds the report for the current user context as HTML; the null arguments and the 0
            // are passed as they stand, so only the report ID and output type are set here.
            var reportViewInfo = viewService.BuildReportViewInfo(UserContextHolder.GetCurrent(), "39b5a7a6-2bb7-45f8-bd83-e0eff3dbb6dd", null, null, null, null, 0, ReportTextOutputType.HTML);

            FrameworkUnitTestAssertion.AssertNotNull(reportViewInfo, "Report With Override Action For Table did not execute", "Report With Override Action For Table");

            // Reads the entity actions of the first report row; if the report returns no rows,
            // this indexing throws before either assertion runs.
            var entityReportActions = reportViewInfo.ReportViewResult.Rows[0].EntityActions;

            FrameworkUnitTestAssertion.AssertNotNull(entityReportActions, "Entity Actions are null");
            FrameworkUnitTestAssertion.Assert(entityReportActions.Length != 0, "No Entity Actions returned");

            FolderService folderService = new FolderService();
            // Uses the type name and ID of the first entity action to ask the folder service for
            // Execute and Administrate actions on that entity, which ties the report output to the
            // action lookup.
            var userActions = folderService.GetActionsForAnyEntity(UserContextHolder.GetCurrent(), new EntityActionType[] { EntityActionType.Execute, EntityActionType.Administrate }, entityReportActions[0].EntityTypeName, entityReportActions[0].EntityID);
            FrameworkUnitTestAssertion.AssertNotNull(userActions, "Actions are null");
            FrameworkUnitTestAssertion.Assert(userActions.Length != 0, "No Actions returned");
        }

        public void TestActionsWithUserPermissionForFlowExecutionExtension()
        {
            // Folder ID of the group flow whose actions are checked; the finally block deletes the
            // folder with this ID, including its permissions.
            var groupFlowId = "27d77b2d-064d-11ea-80dd-00155d0a2c10";

            // Fresh account that starts with no folder permissions and is deleted in the finally
            // block, so permissions granted here do not outlive the test.
            var account = Helpers.GetNewAccount();
            // Session context used for setup: it reads folders and grants permissions to the new
            // account, while the account's own context is used only for the visibility queries.
            var sessionuserContext = global::JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext();
            // Looks the folder up by name under the data structures folder; this runs before the
            // try, and FirstOrDefault yields null if no folder has that name, which makes the
            // permission grant inside the try throw while the finally cleanup still runs.
            var test01folder = ((IBaseEntityService<MyFolder>)FolderService.Instance).GetByFolderID(sessionuserContext, UNITTESTS_DATASTRUCTURES_FOLDER_ID).FirstOrDefault(s => s.FolderName == "Test01 Configuration");
            try
            {
                // Starts the flow with this ID inside the try, so the account and folder cleanup
                // also runs if starting it fails.
                FlowEngine.Start("b4bac60a-058a-11ea-80d0-0800275e91b7");

                // Account permission on Test01 Configuration folder is CanUse
                FolderService.Instance.AddAccountPermission(sessionuserContext, test01folder.FolderID, account.AccountID, FolderPermission.CanUse);
                // Grants use, add and modify on the group flow folder but leaves out
                // CanAdministrate, so the first round of checks sees the restricted set of
                // Administrate actions.
                FolderService.Instance.AddAccountPermission(sessionuserContext, groupFlowId, account.AccountID, FolderPermission.CanUse | FolderPermission.CanAddTo | FolderPermission.CanModify);

                // Test that actions does't visible for user which does't have CanAdministrate premission
                PasswordCredentialsUserContext passwordCredentialsUserContext = new PasswordCredentialsUserContext();
                // Logs in as the new account with its email and password; the Mobile display type
                // is part of the context that every action query below uses.
                passwordCredentialsUserContext.UserID = account.EmailAddress;
                passwordCredentialsUserContext.Password = account.GetPassword(account);
                passwordCredentialsUserContext.DisplayType = DisplayType.Mobile;
                // Registers the account's context for the block; disposing it at the end of the
                // using block ends that registration.
                using (DisposableUserContext userContext = UserContextHolder.Register(passwordCredentialsUserContext))
                {
                    // Loads the group flow folder as the new account, and its entity ID identifies
                    // the folder in the action query.
                    var flow = ((IBaseEntityService<MyFolder>)FolderService.Instance).GetByFolderID(userContext, groupFlowId).FirstOrDefault();
                    // Requests only Administrate-type action headers for the folder entity, so
                    // each lookup below checks a name in that filtered list.
                    var actions = CommonActionService.Instance.GetActionHeadersForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Administrate },
                                    typeof(MyFolder).FullName, flow.GetEntityId());

                    // User can execute UserAction with the Name: flowexeextension_useraction_visible
                    var visibleUserAction = actions.FirstOrDefault(s => s.Name == "flowexeextension_useraction_visible");
                    FrameworkUnitTestAssertion.Assert(visibleUserAction != null, $"User Action with the Name: flowexeextension_useraction_visible should be visible");

                    // User can execute GroupAction with the Name: flowexetension_groupaction_visible
                    var visibleGroupAction1 = actions.FirstOrDefault(s => s.Name == "flowexetension_groupaction_visible");
                    FrameworkUnitTestAssertion.Assert(visibleGroupAction1 != null, $"Group Action with the Name: flowexetension_groupaction_visible should be visible");

                    // User can't administrate UserAction with the Name: flowexecutionextension_useraction
                    var visibleUserAction2 = actions.FirstOrDefault(s => s.Name.Contains("flowexecutionextension_useraction"));
                    FrameworkUnitTestAssertion.Assert(visibleUserAction2 == null, $"User Action with the Name: flowexecutionextension_useraction should not be visible beacause user does't have CanAdministrate premission");

                    // User can't administrate GroupAction with the Name: flowextension_groupaction_invisible
                    var visibleAction3 = actions.FirstOrDefault(s => s.Name == "flowextension_groupaction_invisible");
                    FrameworkUnitTestAssertion.Assert(visibleAction3 == null, $"Group Action with the Name: flowextension_groupaction_invisible should not be visible beacause user does't have CanAdministrate premission");


                    // Account permission on this action is CanAdministrate
                    FolderService.Instance.AddAccountPermission(sessionuserContext, groupFlowId, account.AccountID, FolderPermission.CanAdministrate);
                    // Reloads the folder as the new account after CanAdministrate has been granted
                    // through the session context, so the following query sees the added
                    // permission.
                    flow = ((IBaseEntityService<MyFolder>)FolderService.Instance).GetByFolderID(userContext, groupFlowId).FirstOrDefault();
                    // Test that actions are visible for user
                    actions = actions = CommonActionService.Instance.GetActionHeadersForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Administrate },
                                    typeof(MyFolder).FullName, flow.GetEntityId());
                    // Repeats the four lookups from above; the two visible actions must still
                    // appear, and the two actions that were hidden must now appear as well.
                    visibleUserAction = actions.FirstOrDefault(s => s.Name == "flowexeextension_useraction_visible");
                    FrameworkUnitTestAssertion.Assert(visibleUserAction != null, $"User Action with the Name: flowexeextension_useraction_visible should be visible");
                    visibleGroupAction1 = actions.FirstOrDefault(s => s.Name == "flowexetension_groupaction_visible");
                    FrameworkUnitTestAssertion.Assert(visibleGroupAction1 != null, $"Group Action with the Name: flowexetension_groupaction_visible should be visible");
                    visibleUserAction2 = actions.FirstOrDefault(s => s.Name.Contains("flowexecutionextension_useraction"));
                    // Same substring match as before, now expected to find an action because the
                    // account holds CanAdministrate on the folder.
                    FrameworkUnitTestAssertion.Assert(visibleUserAction2 != null, $"User Action with the Name: flowexecutionextension_useraction should be visible beacause user have CanAdministrate premission");
                    visibleAction3 = actions.FirstOrDefault(s => s.Name == "flowextension_groupaction_invisible");
                    FrameworkUnitTestAssertion.Assert(visibleAction3 != null, $"Group Action with the Name: flowextension_groupaction_invisible should be visible beacause user have CanAdministrate premission");
                }
            }
            finally
            {
                // Delete folder with premissions
                new ORM<MyFolder>().Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, groupFlowId));

                // Delete account with premissions
                new ORM<Account>().Delete(account);
            }
        }

        /// <summary>
        /// Checks that a folder entity data structure with two members can be added and read back
        /// by namespace and name.
        /// </summary>
        public void TestFolderEntityPass()
        {
            var entityName = "TmpTest_FolderEntity";
            // The cast with "as" yields null for a structure of another kind, so only a leftover
            // folder entity structure with this name is removed here.
            var dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, entityName) as FolderEntityDataStructure;
            if (dataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, entityName);

            // Drops any table left for this type name, so the add below starts without an existing
            // table.
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(entityName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(entityName));

            // Table name derived from the entity name, kept in a variable for the existence checks
            // here and in the cleanup at the end.
            var groupTableName = ORMEntityAttribute.GetTableNameFromTypeName(entityName);
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName))
            {
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName);
            }

            // try to create a test one
            FolderEntityDataStructure structure = new FolderEntityDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = entityName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // Member types are given as CLR full names, here System.String and, for
                        // number1, System.Int32.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };

            // Adds the structure through the data structure service under the current user
            // context; the read-back below shows whether it was stored.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);

            // test to see whether structure was created
            FolderEntityDataStructure createdStructure = DataStructureService.Instance
                .GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, entityName) as FolderEntityDataStructure;
            // Reads the structure back through the service, so the checks cover what was stored
            // and not the object built above.
            FrameworkUnitTestAssertion.AssertNotNull(createdStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(createdStructure.DataTypeName == entityName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(createdStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two members were defined, text1 and number1, so any other count means members were
            // lost or added on save.
            FrameworkUnitTestAssertion.Assert(createdStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // This cleanup is not in a finally block; if the test stops before it, the pre-clean
            // steps at the top of this method remove the leftovers on the next run.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, entityName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, entityName);
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(entityName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(entityName));
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName))
            {
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName);
            }
        }

        /// <summary>
        /// Tests that a folder entity data structure can't be stored with the same namespace and name
        /// as an existing enum data structure and checks that an exception is raised.
        /// </summary>
        public void TestFolderEntityDuplicateNameAndNamespace()
        {
            // Uses the same name as the enum below, so both structures share one namespace and
            // name, which is the conflict under test.
            var templateEntityName = "TmpTest_DupFolderEntity";
            var dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, templateEntityName) as FolderEntityDataStructure;
            if (dataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, templateEntityName);

            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(templateEntityName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(templateEntityName));

            var groupTableName = ORMEntityAttribute.GetTableNameFromTypeName(templateEntityName);
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName))
            {
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName);
            }

            var enumEntityName = "TmpTest_DupFolderEntity";
            // Casts to EnumDataType, so only a leftover enum structure with this name is removed
            // here; a leftover folder entity was already handled above.
            var enumDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, enumEntityName) as EnumDataType;
            if (enumDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, enumEntityName);

            // create an enum structure
            var enumStructure = new EnumDataType
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName = enumEntityName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue()
                    {
                        // Three enum values; their names have no role in the conflict, which
                        // depends only on namespace and name.
                        ValueName = "value1"
                    },
                    new EnumValue()
                    {
                        ValueName = "value2"
                    },
                    new EnumValue()
                    {
                        ValueName = "value3"
                    }
                }
            };

            // Stores the enum directly on the object, so the name and namespace are taken before
            // the folder entity is stored.
            enumStructure.Store();

            // try to create folder entity datastructure with the same name and namespace aas an enum datastructure
            var createdStructure = new FolderEntityDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = templateEntityName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "text2",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number2",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };


            // assert exception is raised while trying to persist entity
            try
            {
                // Expected to throw because the enum already holds this namespace and name;
                // AssertAlways sits inside the try, so any exception it raises is handled by the
                // catch, where the type and message checks decide the outcome.
                createdStructure.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                // The conflict must surface as a BusinessRuleException and not as any other
                // exception type.
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // The expected message is built from the structure's DataTypeFullName, so the
                // check follows whatever full name the structure reports for this namespace and
                // name.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("The data type with the name " + createdStructure.DataTypeFullName + " exists already"),
                    "Should have an error about existing another data structure with the same name");
            }

            // Removes the enum first; the following checks then remove any folder entity structure
            // or table that the failed store may have left under the shared name.
            enumStructure.Delete();

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, templateEntityName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, templateEntityName);
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(templateEntityName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(templateEntityName));

            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName))
            {
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), groupTableName);
            }
        }
    }
}

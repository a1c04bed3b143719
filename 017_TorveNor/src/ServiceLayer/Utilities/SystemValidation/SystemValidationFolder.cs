/*
 * Defines the system validation folder: the fixed view pages it shows and the actions it offers.
 * GetFolderActions keeps only folder navigation from the proposed actions and adds two primary
 * actions. The first queues a full validation pass in the background and notifies an administrator
 * account when issues remain. The second marks all outstanding import issues as cleared with a
 * direct SQL update.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;
using System;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class SystemValidationFolder : DefaultFolderBehavior, ISystemFolderBehavior
    {
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // Each page points at a stored page configuration through ConfigurationStorageID. The
            // first three pages support Silverlight, HTML and mixed display. Design Changes and
            // Data Changes are HTML-only and carry Order = 1.
            ViewPageData[] viewPages = new[] {
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "7db0e1f9-ac71-11e7-aad9-a434d9a1cdb7",
                        ViewPageName = "All Validation Issues",
                        DisplayType = new DisplayType[]
                        {
                            DisplayType.Silverlight,
                            DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    },
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "e4cd6adf-ad09-11e7-aad9-a434d9a1cdb7",
                        ViewPageName = "Import History",
                        DisplayType = new DisplayType[]
                        {
                            DisplayType.Silverlight,
                            DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    },
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "0f674c2f-ad0a-11e7-aad9-a434d9a1cdb7",
                        ViewPageName = "Import Issues",
                        DisplayType = new DisplayType[]
                        {
                            DisplayType.Silverlight,
                            DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    },
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "97c3a921-d6a9-11e8-955f-c49ded2c5c02",
                        ViewPageName = "Design Changes",
                        Order = 1,
                        DisplayType = new DisplayType[]
                        {
                            DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    },
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = "1e18fbc6-d6ad-11e8-955f-c49ded2c5c02",
                        ViewPageName = "Data Changes",
                        Order = 1,
                        DisplayType = new DisplayType[]
                        {
                            DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    }
                };

            return viewPages;
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var newActions = new System.Collections.Generic.List<BaseActionType>();

            // Only NavigateToFolderAction entries from the proposed list survive; every other
            // proposed action is dropped from this folder.
            newActions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            
            newActions.Add(new SimpleAction("Run Full System Validation", null, new SimpleDelegate(()=> {

                // The click handler only enqueues a job to run now on the thread job service under
                // the name Validation, so the click returns before any validation runs.
                ThreadJobService.AddToQueue(DateTime.Now, new DefaultThreadJob(new SimpleDelegate(()=> {

                    // Every cached ElementRegistration is revalidated first. Then
                    // SystemValidationIssues.Update runs, and the issues are read back with
                    // GetValidationIssues(false).
                    foreach (ElementRegistration reg in EntityCache<ElementRegistration>.GetCache().AllEntities)
                    {
                        reg.CheckValidation();
                    }

                    SystemValidationIssues.Update();
                    SystemValidationIssue[] issues = SystemValidationIssues.GetValidationIssues(false);

                    // A notification goes out only when at least one issue is returned; an empty
                    // result sends nothing.
                    if (ArrayUtilities.IsNotEmpty(issues))
                    {
                        INotificationService instance = NotificationService.Instance;
                        SystemUserContext systemContext = new SystemUserContext();
                        // The recipient string is treated as an account ID, as toType states. The
                        // popup is sent under a new SystemUserContext, not the context of the user
                        // who clicked.
                        string to = "ADMINISTRATOR ACCOUNT";
                        UserIdentifierType toType = UserIdentifierType.AccountID;
                        NotificationMessage instructions = new NotificationMessage("System Validation Issues", $"There are {issues.Length} validation issues that need to be addressed.  Click action below to view.");
                        // The popup's action opens NavigateToValidationFolder, so the recipient
                        // can go straight to the issue list.
                        instructions.ActionEntities = new TorveNor.Design.Report.EntityReportAction[]{
                                new TorveNor.Design.Report.EntityReportAction(typeof(NavigateToValidationFolder), "DummyId")
                            };
                        instructions.PopupLocation = PopupLocation.Center;
                        instructions.NotificationMessageType = NotificationMessageType.Warning;
                        instance.SendPopupNotificationToAccount(systemContext, to, toType, instructions);
                    }
                            
                })), "Validation");
            })) { DisplayType = ActionDisplayType.Primary });
            newActions.Add(new SimpleAction("Clear All Import Issues", (string)null, new SimpleDelegate(()=>
            {
                // Both values are bound as parameters: rows whose issues_remaining is true are set
                // to false and stamped as cleared by SYSTEM.
                CommandParam[] paramsvals = {
                    new CommandParam("@issueremaining", false),
                    new CommandParam("@trueissueremaining", true)
                };
                SqlCommandWithParams updateCommand = new SqlCommandWithParams($"update import_history_data set issues_remaining = @issueremaining, issues_cleared_by = 'SYSTEM' where issues_remaining = @trueissueremaining", paramsvals);

                DynamicORM orm = new DynamicORM();
                // Unlike the validation action, this update runs synchronously on the calling
                // thread when the action is invoked.
                orm.RunUpdateQuery(updateCommand);

            })) { DisplayType = ActionDisplayType.Primary });

            return newActions.ToArray();
        }
    }
}

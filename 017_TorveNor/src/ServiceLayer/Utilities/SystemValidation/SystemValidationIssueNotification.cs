/*
 * Schedules a recurring background job that emails the server administrator when system validation
 * reports issues, and serves as the entity behind the validation notification bar. Initialize
 * registers the instance as its own fetcher and queues the first run; each run then queues the
 * next one, so the job keeps itself scheduled. Its two actions either open the validation folder
 * or switch the bar off for the whole process.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using System.Text;
using System;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class SystemValidationIssueNotification : IPlatformEntity, IPlatformEntityFetcher, IInitializable, IThreadJob
    {
        public string GetEntityShortName()
        {
            return "System Validation Notification";
        }

        public string GetEntityDescription()
        {
            return null;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new NavigateToFolderAction("Open Validation Issues", null, null, Constants.SYSTEM_VALIDATION_FOLDER_ID),
                new SimpleAction("Do Not Show Again", null, () => { SystemValidationIssues.TurnOffShowValidation(); } )
            };
        }

        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            return this;
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(
                typeof(SystemValidationIssueNotification), this);
            // The job is queued only when this setting is false; otherwise no email is ever
            // scheduled from here.
            if (!Settings.GetSettings().HideSystemValidationWarning)
            {
                // The first check runs 30 seconds after initialization rather than immediately.
                ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(30), this);
            }
        }

        /// <summary>
        /// Fixed identifier reported for this job.
        /// </summary>
        public string Id { get { return "System Validation Check"; } }

        public void Run()
        {
            try
            {
                SystemValidationIssue[] issues = null;
                // A failing check is swallowed here and leaves issues null, so no email is built,
                // while the finally block still reschedules the job.
                try
                {
                    issues = SystemValidationIssues.GetValidationIssues();
                }
                catch (Exception)
                {
                }
                if (ArrayUtilities.IsNotEmpty(issues))
                {
                    // Don't send legacy admin email.
                    if (!string.Equals((Settings.GetSettings().ServerAdministratorEmail??String.Empty), "admin@vendor.example"))
                    {
                        // No mail is sent when the administrator address matches the support
                        // address constant or the value excluded above; a null address is compared
                        // as an empty string.
                        if (!string.Equals((Settings.GetSettings().ServerAdministratorEmail ?? String.Empty), Constants.SUPPORT_EMAIL_ADDRESS))
                        {
                            // The mail goes to and from the administrator address, with high
                            // priority.
                            Rebex.Mail.MailMessage message = new()
                            {
                                To = {Settings.GetSettings().ServerAdministratorEmail},
                                From = {Settings.GetSettings().ServerAdministratorEmail},
                                Priority = Rebex.Mail.MailPriority.High
                            };
                            if (issues == null)
                            {
                                message.Subject = PlatformServer.GetMe(true).EntityName + " has critical validation issues and requires attention";
                                message.BodyHtml = "<h2>Server " + PlatformServer.GetMe(true).EntityName + " has critical validation issues.</h2>"
                                    + "<br/>Please login as an Administrator user and try to correct these issues right away:  "
                                    + "<a href='" + Settings.GetSettings().PortalBaseUrl + "/StudioH/?FolderId=SYSTEM_VALIDATION_FOLDER_ID" + "'>Login to Portal and Correct Issues</a>";
                            }
                            else
                            {
                                // The subject carries the issue count; for example, a server with
                                // 3 issues gets "... has 3 critical validation issues and requires
                                // attention".
                                message.Subject = string.Format("{0} has {1} critical validation issues and requires attention", PlatformServer.GetMe(true).EntityName, issues.Length);
                                StringBuilder builder = new();
                                builder.Append("<h2>Server ")
                                    .Append(PlatformServer.GetMe(true).EntityName)
                                    .Append(" has ").Append(issues.Length).Append(" critical validation issues.</h2>")
                                    .Append("<br/>Please login as an Administrator user and try to correct these issues right away:  ")
                                    .Append("<a href='")
                                    .Append(Settings.GetSettings().PortalBaseUrl)
                                    .Append("/StudioH/?FolderId=SYSTEM_VALIDATION_FOLDER_ID").Append("'>Login to Portal and Correct Issues</a>")
                                    .Append("<br/><br/><ul>");
                                // Each issue's Name becomes one list item after the portal link.
                                foreach (SystemValidationIssue issue in issues)
                                {
                                    builder.Append("<li>").Append(issue.Name).Append("</li>");
                                }
                                builder.Append("</ul>");
                                message.BodyHtml = builder.ToString();
                            }
                            TorveNor.Utilities.Notification.MailHelper.SendEmailMessage(message);
                        }
                    }
                }
            }
            finally
            {
                // The next run is anchored to midnight of the current day plus 32 hours, which is
                // 08:00 the following day; a run at 15:30 and a run at 00:10 both reschedule to
                // 08:00 the next morning. Because this sits in finally, the job stays scheduled
                // even when building or sending the mail throws.
                DateTime nextDate = DateTime.Now.Date;
                ThreadJobService.AddToQueue(nextDate.Add(TimeSpan.FromHours(32)), this);
            }
        }
    }
}

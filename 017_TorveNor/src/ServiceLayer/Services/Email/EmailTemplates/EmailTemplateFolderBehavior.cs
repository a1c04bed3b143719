/*
 * Controls an email-template folder. Only a portal administrator or an administrator gets an
 * action to upload a new HTML template, and that action hands the upload to
 * EmailTemplateService.AddTemplate. Of the proposed actions, only folder navigation is kept. The
 * folder accepts only documents, and its name, description, default page and favorite status
 * cannot be changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.Email.EmailTemplates
{
    public class EmailTemplateFolderBehavior : SystemFolderBehavior
    {
        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            //make sure they have permissions to create an email template (modify site)
            List<BaseActionType> actions = new List<BaseActionType>();
            Account currentAccount = UserContextHolder.GetCurrent().GetAccount();
            // Either right is enough to get the add action. Without one, the returned array holds
            // only navigation actions.
            if (currentAccount.GetUserRights<PortalAdministratorModuleRight>() != null ||
                currentAccount.IsAdministrator())
            {
                // The add action is listed first, before the navigation actions appended below.
                actions.Add(new GetTitleDescriptionAndFileAction(
                "Email Template",
                "Add a new Email Template",
                "Add",
                new InvokeServiceParamMethod<TitleDescriptionAndFile>(
                    (AbstractUserContext context, string entityId, TitleDescriptionAndFile data) =>
                    {
                        // AddTemplate throws a BusinessRuleException when the file lacks the
                        // content placeholder, so an upload without it is not stored.
                        EmailTemplateService.Instance.AddTemplate(context, entityId, data);
                    }
                )
                , "Add Email Template", null, null, TextType.HTML)
                {
                    // EnsureFileNotEmpty rejects an empty upload before AddTemplate reads the file
                    // contents.
                    ActionAddsType = typeof(Document.Document),
                    EnsureFileNotEmpty = true,
                    OkActionName = "ADD EMAIL TEMPLATE",
                    CancelActionName = null,
                    DisplayType = ActionDisplayType.Primary,
                });
            }
            // Every proposed action other than NavigateToFolderAction is dropped.
            actions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));

            return actions.ToArray();
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        /// <summary>
        /// Only Document instances may be added, which matches the documents the add action
        /// creates.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity is Document.Document)
                return true;
            return false;
        }

        public override bool CanUserChangeDefaultPage()
        {
            return false;
        }

        public override bool CanBeFavorites => false;
    }
}

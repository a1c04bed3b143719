/*
 * Builds the actions and the single view page for a folder of strings awaiting translation. It
 * keeps only the navigation actions proposed for the folder, and adds two secondary actions whose
 * callbacks pass user input to TranslationService. Adding a help message also sends a client
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Translation
{
    public class MasterTranslationListFolderBehavior : DefaultFolderBehavior, ISystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // When the proposed actions are null or empty, the result holds only the two added
            // actions.
            if (proposedActions != null && proposedActions.Length > 0)
            {
                foreach (BaseActionType proposedAction in proposedActions)
                {
                    // Any other kind of proposed action is dropped. The kept actions lose their
                    // category and get display type None.
                    if (proposedAction is NavigateToFolderAction)
                    {
                        proposedAction.Category = null;
                        proposedAction.DisplayType = ActionDisplayType.None;
                        actions.Add(proposedAction);
                    }
                }
            }
            
            // When confirmed, the entered text reaches AddString, which passes it to
            // NeedsTranslation as a one-element array.
            actions.Add(new GetStringAction("Add String To Translate", "Adds a string to translate", AddString, "New string translation", "String to translate")
            {
                OkActionName = "ADD",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Secondary
            });
            actions.Add(new GetTitleAndDescriptionAction("Add Help Message", "Adds a string to translate", AddHelpMessage, "New string translation", "String to translate")
            {
                OkActionName = "ADD HELP MESSAGE",
                CancelActionName = null,
                DisplayType = ActionDisplayType.Secondary
            });
            return actions.ToArray();
        }

        private void AddHelpMessage(AbstractUserContext usercontext, string entityid, TitleAndDescription answer)
        {
            TranslationService.Instance.AddHelpMessageNeeded(usercontext, answer.Title, answer.Description);
            // The HelpEvent carries the title and HelpEventType.Added. It is sent after the
            // service has recorded the message, on a fixed id string.
            ClientEventsService.SendEvent("CD59EA1A-7E04-4F79-A3CF-A65C73D85665", new HelpEvent(answer.Title, HelpEventType.Added));
        }  
        private void AddString(AbstractUserContext usercontext, string entityid, string answer)
        {
            TranslationService.Instance.NeedsTranslation(usercontext, new string[] { answer });
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>();
            // This is the folder's only page, and it offers Silverlight, Html and combined
            // display. Its name matches GetDefaultPageName, so the default page resolves to it.
            pages.Add(new SilverlightPortalPage("Master Translations", 1, null, "5bd8d88d-7149-11e7-9c12-902b34b3b5cb",
                new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }));
            return pages.ToArray();
        }

        public override string GetDefaultPageName(Folder.Folder folder)
        {
            return "Master Translations";
        }
    }
}

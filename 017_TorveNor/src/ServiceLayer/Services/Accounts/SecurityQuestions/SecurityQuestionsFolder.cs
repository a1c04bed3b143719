/*
 * Folder behavior for the security questions folder. It appends an add-question action to the
 * inherited folder actions, names an in-memory cache configuration, and seeds the folder during
 * initialization. Initialize adds questions only when the folder is empty, copying each entry of
 * the portal settings' SecurityQuestionForAccount list into a newly stored SecurityQuestionData.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts.SecurityQuestions
{
    class SecurityQuestionsFolder : SystemFolderBehavior, IInitializable
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            var baseActions = base.GetFolderActions(folder, proposedActions, types);
            // A null base result is treated as no actions, so the add action is still offered.
            result.AddRange(baseActions ?? new BaseActionType[] { });

            // Shown as the primary action; it creates SecurityQuestionData entities.
            result.Add(new AddEntityAction(typeof(SecurityQuestionData), "Add Security Question", "", "Security Question") { DisplayType = ActionDisplayType.Primary });

            return result.ToArray();

        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.MemoryCache";
        }

        public void Initialize()
        {
            var questions = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<SecurityQuestionData>(Constants.SECURITY_QUESTIONS_FOLDER_ID);
            // Seeding runs only for an empty folder, so repeated initialization never duplicates
            // stored questions. Once any question exists, changes to the settings list have no
            // effect here.
            if ((questions == null || questions.Length == 0))
            {
                var securityQuestions = ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.GetSettings().SecurityQuestionForAccount;
                if (securityQuestions != null)
                {
                    foreach (string securityQuestion in securityQuestions)
                    {


                        SecurityQuestionData data = new SecurityQuestionData();
                        data.Question = securityQuestion;
                        // Questions are stored one at a time, and each one's BeforeSave places it
                        // in the security questions folder.
                        data.Store();
                    }
                }
            }
        }
    }
}

/*
 * Assignment handler for translation work. Its folder id is stored as a writable configuration
 * value and passed to the one action it offers.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    [Writable]
    public class TranslationAssignmentHandler : IAssignmentHandler
    {
        [WritableValue]
        private string folderId;
        public string FolderId {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }
        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            // The assignment is ignored. Each call builds a new FillMissingTranslationsAction from
            // the configured folder id, which stays null until it is set.
            return new BaseActionType[] { new FillMissingTranslationsAction(folderId) };
        }

        public string GetEntityShortName(Assignment assignment)
        {
            return "Translation";
        }
    }
}

/*
 * Offers a dropdown of the language strings from TranslationService, fetched under a system user
 * context rather than the current user's.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class LanguagePicker: SelectStringEditorAttribute
    {
        protected override string[] GetValues(object target, MemberInformation member)
        {
            return TranslationService.Instance.GetLanguages(new SystemUserContext());
        }

        public LanguagePicker(): base(SelectStringEditorType.DropdownList) { }
    }
}

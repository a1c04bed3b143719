using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// System folder holding the help messages, the translation entities that carry a help
    /// message key.
    /// </summary>
    public class HelpFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            TranslationEntity translation = folderEntity as TranslationEntity;
            return translation != null && translation.IsHelpMessage;
        }
    }
}

/*
 * Offers a dialog action that creates a design pattern in a given folder. The constructor sets up
 * a single-name prompt and captures the folder in the callback. When the user confirms, Process
 * stores a new DeclaredInterface under a name checked against that folder. If the folder has no
 * default pattern yet, the new one becomes the default. Process then sends a message that opens
 * the pattern for editing. Whether a default already exists also decides how the action is
 * labelled and grouped.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateRegistration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.Design.DesignPattern
{
    [DataContract]
    public class CreateDesignPatternAction : GetStringAction
    {
        internal const int ActionDialogWidth = 500;
        internal const int ActionDialogHeight = 177;

        [DataMember]
        public string SuggestionName { get; set; }

        public CreateDesignPatternAction(Folder folder)
            : base(
                "Create Design Pattern", 
                "Defines Design Pattern", 
                (userContext, entityId, providedName) => Process(providedName, folder), 
                "Create Design Pattern", "Name", DesignPatternUtils.SuggestNewName(folder.FolderID), GetTextType.ShortText)
        {
            DialogWidth = ActionDialogWidth;
            DialogHeight = ActionDialogHeight;
            OkActionName = "Create";
            CancelActionName = null;
            DisplayType = ActionDisplayType.Primary;
            Order = GalleryConstants.GetCreateActionOrder("DesignPattern");

            // Once the folder has a default pattern, the action appears as a plain "Design
            // Pattern" entry in the "Create Other" category. Until then it keeps the full "Create
            // Design Pattern" label.
            if (DesignPatternUtils.HasAnyDefaultPattern(folder))
            {
                Name = "Design Pattern";
                Category = "Create Other";
            }
            else
            {
                Name = "Create Design Pattern";
            }
            // This is computed from the same folder id as the suggestion passed to the base
            // constructor, and is exposed as a data member.
            SuggestionName = DesignPatternUtils.SuggestNewName(folder.FolderID);
        }

        private static void Process(string designPatternName, Folder folder)
        {
            // The stored name is whatever RenameIfBusy returns for the typed name in this folder,
            // which need not be the typed name itself.
            var designPattern = new DeclaredInterface
                                    {
                                        EntityFolderID = folder.FolderID,
                                        EntityName = DesignPatternUtils.RenameIfBusy(folder.FolderID, designPatternName)
                                    };
            designPattern.Store();
            // This check runs after the store. For example, the first pattern created in a folder
            // without a default becomes its default, and later ones do not.
            if (!DesignPatternUtils.HasAnyDefaultPattern(folder))
            {
                DesignPatternUtils.SetPatternDefaultForFolder(designPattern, folder.FolderID);
            }
            EditDesignPatternMessage.SendMe(designPattern.Id);
        }
    }
}

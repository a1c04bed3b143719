/*
 * Offers an action that turns an existing element into a design pattern. The user is asked for a
 * name, prefilled with a suggestion for the element's folder, and the answer goes to Process
 * together with the captured registration id. Process extracts a pattern from the registration and
 * stores it under a free name. If the folder has no default pattern, the new one becomes the
 * default. It then applies the pattern back onto the source registration and sends a message to
 * open it for editing.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class MakeDesignPatternAction : GetStringAction
    {
        public MakeDesignPatternAction(string elementRegistrationId)
            : base("Make Design Pattern",
                   "Takes inputs and outputs of element and create Design Pattern",
                   new InvokeServiceParamMethod<string>((user, _, entityName) => Process(elementRegistrationId, entityName)),
                   "Make Design Pattern",
                   "Name",
                   "",
                   GetTextType.ShortText)
        {
            Category = "Edit";
            SubCategory = "Advanced";
            DialogWidth = 500;
            DialogHeight = 177;
            CancelActionName = null;

            // The registration is fetched here only to find its folder for the suggested name.
            ElementRegistration reg = new ORM<ElementRegistration>().Fetch(elementRegistrationId, false, false);
            CurrentAnswer = DesignPatternUtils.SuggestNewName(reg.EntityFolderID);
        }

        public override bool HideInUserPortal
        {
            get
            {
                return true;
            }
        }

        private static void Process(string elementRegistrationId, string designPatternName)
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(elementRegistrationId, false, false);
            DeclaredInterface di = DesignPatternUtils.ExtractDesignPattern(registration);
            // RenameIfBusy is given the pattern's folder and the requested name, so a name already
            // taken in that folder is replaced before the pattern is stored.
            di.EntityName = DesignPatternUtils.RenameIfBusy(di.EntityFolderID, designPatternName);
            // Stored before the default check, the apply step and the message, so those steps work
            // on the saved pattern and its Id.
            di.Store();

            // A pattern stored in a folder that has no default pattern becomes that folder's
            // default.
            if (!DesignPatternUtils.HasAnyDefaultPattern(di.EntityFolderID))
            {
                DesignPatternUtils.SetPatternDefaultForFolder(di, di.EntityFolderID);
            }

            DesignPatternUtils.ApplyPatternOnRegistration(registration, di);

            EditDesignPatternMessage.SendMe(di.Id);
        }
    }
}

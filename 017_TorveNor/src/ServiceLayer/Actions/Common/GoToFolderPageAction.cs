/*
 * Describes an action that sends the user to a named page of a folder, optionally in a new window.
 * Both constructors hand their arguments to Initilaze, which stores them and builds the
 * SilverLight and MVC handlers.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class GoToFolderPageAction : BaseActionType
    {
        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string PageName { get; set; }

        [DataMember]
        public bool InNewWindow { get; set; }

        /// <summary>
        /// Public, so calling it again after construction replaces all three values and both
        /// handlers. inNewWindow is passed straight into the MvcActionHandler rather than a fixed
        /// true.
        /// </summary>
        public void Initilaze(string folderId, string pageName, bool inNewWindow)
        {
            FolderId = folderId;
            PageName = pageName;
            InNewWindow = inNewWindow;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GoToFolderPageActionHandler");
            MvcActionHandler = new MvcActionHandler("GoToFolderPageActionHandler", inNewWindow);
        }

        public GoToFolderPageAction(string name, string description, string folderId, string pageName, bool inNewWindow) : base(name, description)
        {
            Initilaze(folderId, pageName, inNewWindow);
        }
        public GoToFolderPageAction(string name, string description, string category, string folderId, string pageName, bool inNewWindow) : base(name, description, category)
        {
            Initilaze(folderId, pageName, inNewWindow);
        }
    }
}

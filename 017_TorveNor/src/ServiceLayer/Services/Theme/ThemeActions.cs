/*
 * Defines two serializable action descriptors for themes. Each sets its refresh scope to Self,
 * leaves the CLI and WebForm handlers null, and names only a Silverlight handler type, resolved by
 * handler class name.
 */
using System;
using System.Runtime.Serialization;

using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [DataContract]
    public sealed class CreateThemeAction : BaseActionType
    {
        /// <summary>
        /// The folder ID is the only DataMember, so it is the one piece of state this action
        /// carries once serialized; the private setter leaves it fixed after construction.
        /// </summary>
        public CreateThemeAction(String folderID) : base("Create new theme", "Creates a new theme")
        {
            this.FolderID = folderID;
            this.RefreshScope = ActionRefreshScope.Self;
            this.CLIActionHandler = null;
            this.WebFormActionHandler = null;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateThemeActionHandler");
        }

        [DataMember]
        public String FolderID { get; private set; }
    }

    [DataContract]
    public sealed class EditThemeAction : BaseActionType
    {
        /// <summary>
        /// ThemeEntity.GetActions passes the entity's ThemeName here, and ThemeName is the action's
        /// only DataMember.
        /// </summary>
        public EditThemeAction(String themeName) : base("Edit Theme", "Edit theme")
        {
            this.RefreshScope = ActionRefreshScope.Self;
            this.CLIActionHandler = null;
            this.WebFormActionHandler = null;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditThemeActionHandler");
            this.ThemeName = themeName;
        }

        [DataMember]
        public String ThemeName { get; private set; }
    }
}

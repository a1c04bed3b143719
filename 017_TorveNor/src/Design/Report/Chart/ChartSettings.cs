/*
 * Persisted chart settings module holding the default designer color palette. The colors are
 * stored through an XML-serializing ORM field converter, and setting them raises PropertyChanged.
 * GetActions offers one edit action only to accounts with edit permission on the entity's folder,
 * portal administrator rights, or administrator status. Everyone else gets an empty array.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Chart
{
    [ORMEntity]
    public class ChartSettings : AbstractModuleSettings, INotifyPropertyChanged, IPlatformEvent
    {
        #region Properties

        [DataMember]
        [PropertyClassification(0, "Default Colors", new string[] { "Chart Settings" })]
        public DesignerColor[] DefaultColors
        {
            get
            {
                return defaultColors;
            }
            set
            {
                defaultColors = value;
                // Raised on every set, even when the same array is assigned again.
                OnPropertyChanged("DefaultColors");
            }
        }
        /// <summary>
        /// The ORM persists the whole array as one value through the XML converter, so it is
        /// written and read as a unit.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        DesignerColor[] defaultColors;

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// event to notify that a property was updated
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify the property that was changed
        /// </summary>
        /// <param name="propertyName">The property name that relates to the related event</param>
        /// <exclude/>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, setting the colors stops after storing the field.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Actions

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The caller's context must resolve to an account, because its AccountID drives the
            // folder permission lookup below.
            Account account = userContext.GetAccount();

            // The account's effective permission on the settings folder is looked up through a new
            // SystemUserContext rather than the caller's context.
            FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);
            // The bit test requires the CanEdit (manage content) flag to be set in the effective permission
            // mask. Any other flags in the mask do not affect the result.
            if (((int)FolderPermission.CanEdit == (((int)FolderPermission.CanEdit) & (int)folderPermission))
                || (account.GetUserRights<PortalAdministratorModuleRight>() != null)
                || account.IsAdministrator())
            {
                // The edit action targets ChartSettings itself and is the grid's default action,
                // with an editor at least 400 by 400.
                return new BaseActionType[] {
				            new EditEntityAction(typeof(ChartSettings),
				                "Edit",
				                "Edits the chart settings object")
				            {
				                MinEditorHeight = 400,
				                MinEditorWidth = 400,
				                IsDefaultGridAction = true
				            }
				        };
            }
            else
                return new BaseActionType[0];
        }

        #endregion
    }
}

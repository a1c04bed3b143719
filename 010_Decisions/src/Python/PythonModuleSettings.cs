/*
 * Stores the module-wide Python interpreter path as a persisted settings entity in the system
 * settings folder, and offers an edit action only to accounts that pass a permission check.
 * PythonScript reads this PythonPath through ModuleSettingsAccessor when a script's location is
 * Default, and the setter raises PropertyChanged after each assignment.
 */
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.Data.ORMapper;

namespace Decisions.Python
{
    [ORMEntity]
    [RestrictEntityFolder("SETTINGS_SYSTEM_FOLDER")]
    public class PythonModuleSettings : AbstractModuleSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// Persisted by the ORM; the PythonPath setter stores the value first and then raises the
        /// change notification.
        /// </summary>
        [ORMField]
        private string pythonPath;
        [PropertyClassification(new string[] { "Python" }, "Path", 1)]
        public string PythonPath {
            get { return pythonPath; }
            set
            {
                pythonPath = value;
                OnPropertyChanged("PythonPath");
            }
        }


        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> results = new List<BaseActionType>();

            Account account = userContext.GetAccount();
            // The effective permissions of the caller's account on this entity's folder are looked
            // up under a new SystemUserContext, not the caller's own context.
            FolderPermission permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);
            // Any one of three conditions is enough: bit 64 is set in the effective permissions,
            // the account holds a PortalAdministratorModuleRight, or it is an administrator. If
            // none holds, an empty array is returned rather than null.
            if (64 == (64 & (int)permissions) ||
                account.GetUserRights<PortalAdministratorModuleRight>() != null ||
                account.IsAdministrator())
            {
                // The single edit action is marked as the default grid action.
                results.Add(new EditEntityAction(typeof(PythonModuleSettings), "Edit", "Edits Python Module Settings") { IsDefaultGridAction = true });
            }

            return results.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, raising the event does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Modules
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// Defines the behavior for the All Services folder, which protects the folder from users,
    /// as well as specifying some folder actions that allow the administrator to perform operations
    /// against the service layer
    /// </summary>
    public class AllServicesFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// Specifies whether or not the Folder can be set by a user. This folder is protected from users
        /// and cannot be set as a default folder in Decisions.
        /// </summary>
        /// <returns>False, cannot be set</returns>
        public override bool CanBeSetByUser()
        {
            return false;
        }

        /// <summary>
        /// Specifies whether or not a folder can be unset as a default folder. This folder will remain set
        /// to the installation as long as the DranoFen instance is running.
        /// </summary>
        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// This method defines folder actions that can be performed on the All Services folder
        /// </summary>
        /// <param name="folder">The folder to perform the actions upon</param>
        /// <returns>An array of folder actions</returns>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base actions and the proposed actions are both discarded, so this folder offers
            // no actions.
            return new BaseActionType[0];
        }

        /// <summary>
        /// This method defines the system reports this folder can generate. It can be used as a menu option from
        /// the folder actions menu.
        /// </summary>
        /// <param name="f">The folder to generate reports from</param>
        /// <returns>An array of reports</returns>
        public override DefaultFolderReport[] GetFolderReports(Folder f)
        {
            return new DefaultFolderReport[]
            {
                new DefaultFolderReport
                    {
                        // Fixed report id, so the report is found under the same id on every
                        // installation.
                        ReportId = "3d1a1dac-bdec-4a1a-8329-d18e67160ec6",
                        ReportName = "All Service Registrations"
                    }
            };
        }
    }
}

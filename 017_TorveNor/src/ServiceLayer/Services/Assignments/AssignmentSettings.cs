/*
 * Holds the assignment module's settings: two lease durations that are stored through the ORM and
 * serialized as data members. An edit action is offered only to accounts with folder edit
 * permission, the portal administrator right, or administrator status. Validation caps the lease
 * limit at 15 minutes, and the static helpers load and save the single settings record through
 * ModuleSettingsAccessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [DataContract]
    [ORMEntity("assignment_settings", OldName = "module_settings_assignment_settings")]
    public class AssignmentSettings : AbstractModuleSettings, IValidationSource
    {

        [DataMember]
        [ORMField]
        [PropertyClassification(new string[] { "Assignment Actions" }, "Assignment Action Lease Time", 0)]
        public TimeSpan LeaseTimeLimit { get { return leaseTimeLimit; } set { leaseTimeLimit = value; } }
        /// <summary>
        /// Defaults to 5 minutes.
        /// </summary>
        private TimeSpan leaseTimeLimit = new TimeSpan(0, 5, 0);

        [DataMember]
        [ORMField]
        [PropertyClassification(new string[] { "Assignment Actions" }, "Assignment Initial Lease Time", 0)]
        public TimeSpan InitialLeaseTime
        {
            get
            {
                // A missing value or one under one second is replaced by 2 minutes and written
                // back. Example: 500 ms reads as 2 minutes. The setter accepts any value.
                if (!this._initialLeaseTime.HasValue || this._initialLeaseTime.Value.TotalSeconds < 1d)
                {
                    this._initialLeaseTime = new TimeSpan?(TimeSpan.FromMinutes(2.0));
                }
                return this._initialLeaseTime.Value;
            }
            set
            {
                this._initialLeaseTime = new TimeSpan?(value);
            }
        }
        private TimeSpan? _initialLeaseTime = new TimeSpan?(TimeSpan.FromMinutes(2.0));

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            // Effective folder permission is looked up under a SystemUserContext for the calling
            // account, and CanEdit is then tested as a flag.
            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);
            if ((FolderPermission.CanEdit == (FolderPermission.CanEdit & permission)) || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
            {
                return new BaseActionType[]
                {
                        new EditEntityAction(typeof(AssignmentSettings), "Edit", "Edit Assignment Settings")
                        {
                            IsDefaultGridAction = true
                        }
                };
            }
            return new BaseActionType[0];
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // TimeSpan.Compare returns 1 only when the limit is greater. Exactly 15:00 passes,
            // 15:01 gives a Fatal issue, and InitialLeaseTime is not checked.
            if (TimeSpan.Compare(this.LeaseTimeLimit, new TimeSpan(0, 15, 0)) == 1)
            {
                issues.Add(new ValidationIssue(this, "Action lease time cannot be greater than 15 minutes", null, BreakLevel.Fatal, "LeaseTimeLimit"));
            }


            return issues.ToArray();
        }

        public override void BeforeSave()
        {
            // The entity name is fixed before the base save runs.
            EntityName = "Assignment Settings";

            base.BeforeSave();
        }

        public static AssignmentSettings GetSettings()
        {
            return ModuleSettingsAccessor<AssignmentSettings>.GetSettings();
        }

        public static void SaveSettings()
        {
            ModuleSettingsAccessor<AssignmentSettings>.SaveSettings();
        }
    }
}

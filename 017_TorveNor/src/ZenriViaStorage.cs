using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Utilities;
using System;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
namespace TorveNor{
    
    /// <summary>
    /// The Entity ZenriVia
    /// </summary>
    [ORMEntity(@"platform_version")]
    public class ZenriViaStorage
     : BaseORMEntity, ServiceLayer.IPlatformEntity {
		
		/// <summary>
        /// Field id
        /// </summary>
        [ORMPrimaryKeyField]
        public String id;
        /// <summary>
        /// Field VersionLabel
        /// </summary>
        [ORMField()]
        public String VersionLabel;
        /// <summary>
        /// Field VersionDate
        /// </summary>
        [ORMField()]
        public DateTime VersionDate;

        /// <summary>
        /// Identity of settings used during database export/import, if defined
        /// </summary>
        [ORMField]
        public String DBSettingsId {get;set;}

        /// <summary>
        /// Description of issue encountered during the upgrade or at install
        /// </summary>
        [ORMField]
        public String UpgradeIssue {get;set;}

        /// <summary>
        /// Timestamp of when the issue was resolved
        /// </summary>
        [ORMField]
        public DateTime ResolvedOn {get;set;}

        /// <summary>
        /// User that resolved the issue
        /// </summary>
        [ORMField]
        public String ResolvedBy {get;set;}

         #region Entity Actions
        /// <summary>
        /// Offers the resolve action only while an upgrade issue is recorded and not yet resolved;
        /// otherwise there are no actions and null is returned.
        /// </summary>
        public ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext,
            EntityActionType[] types)
        {
            if (!String.IsNullOrEmpty(UpgradeIssue) && String.IsNullOrEmpty(ResolvedBy))
            {
                return new BaseActionType[]{
                    new GetStringAction("Resolve Issue", "Resolve database migration issue", ResolveUpgradeIssue, "Clear System Issue", "Explain Migration and Confirm Scheduled Jobs Configured", null, GetTextType.LongText)
                };
            }
            return null;
        }

        /// <summary>
        /// Refetches the row by entityID rather than using this instance, so the stored copy is
        /// what gets updated.
        /// </summary>
        private void ResolveUpgradeIssue(AbstractUserContext userContext, string entityID, string answer){
            ORM<ZenriViaStorage> orm = new ORM<ZenriViaStorage>();
            var storedVersionInfo = orm.Fetch(entityID);

            // Keeps the original issue text after the answer and marker; ResolvedBy, set below,
            // marks the issue resolved. Example: answer "done" on issue "X" gives
            // "done RESOLVED: X".
            storedVersionInfo.UpgradeIssue = $"{answer} RESOLVED: {storedVersionInfo.UpgradeIssue}";
            storedVersionInfo.ResolvedBy = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetCurrentUserString();
            storedVersionInfo.ResolvedOn = DateTime.Now;

            orm.Store(storedVersionInfo);
            // Runs after the store so the system issue list is refreshed from the updated row.
            ServiceLayer.Utilities.SystemValidation.SystemValidationIssues.Update();
        }
        #endregion

        #region IPlatformEntity

        public String GetEntityDescription(){
            // VersionDate is formatted with the current culture's default DateTime format.
            return $"{VersionLabel} installed {VersionDate}";
        }

        public String GetEntityShortName(){
            return "ZenriVia";

        }
        #endregion
    }
}

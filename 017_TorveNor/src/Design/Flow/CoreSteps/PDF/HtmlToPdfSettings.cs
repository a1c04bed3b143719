/*
 * Stores an optional cap on concurrent HTML to PDF conversions as an ORM settings entity. The cap
 * is applied to PDFUtility.MaxConcurrentConversions both in Initialize and after every save.
 * GetActions gives the Edit action only to accounts that have edit permission on the entity's
 * folder, the portal administrator module right, or administrator status. Any other account gets
 * an empty action list.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.PDF
{
    [ORMEntity]
    public class HtmlToPdfSettings : AbstractModuleSettings, IInitializable
    {
        [ORMField]
        private int? maxConcurrentConversions;

        /// <summary>
        /// Null means no limit is pushed, so PDFUtility keeps whatever value it already holds.
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "Maximum Threads Used for HTML to PDF Conversions", new[] { "Settings" })]
        public int? MaxConcurrentConversions
        {
            get { return this.maxConcurrentConversions; }
            set { this.maxConcurrentConversions = value; }
        }

        public HtmlToPdfSettings()
        {
            this.EntityName = "HTML to PDF Settings";
        }

        /// <summary>
        /// Reapplies the limit right after the base save, so a changed value takes effect in the
        /// running process.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();

            SetValues();
        }

        public void Initialize()
        {
            SetValues();
        }

        /// <summary>
        /// Pushes the saved limit into the process-wide PDFUtility setting. A null value leaves the
        /// current limit untouched, and failures are logged, not thrown, so saving or initialising
        /// still completes.
        /// </summary>
        private void SetValues()
        {
            try
            {
                if (this.MaxConcurrentConversions.HasValue)
                {
                    PDFUtility.MaxConcurrentConversions = this.MaxConcurrentConversions.Value;
                }
            }
            catch (System.Exception exc)
            {
                Log logger = new Log("HTML to PDF Settings");
                logger.Error(exc,"Could not set max concurrent conversions");
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account acc = userContext.GetAccount();
            // The permission lookup runs under a SystemUserContext but for the requesting
            // account's id.
            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, acc.AccountID);
            // All three tests must hold to deny access. For example, if the permission lacks the
            // CanEdit bit, masking yields 0, which differs from CanEdit. If the account also has
            // no portal administrator right and is not an administrator, an empty array comes
            // back.
            if (((int)FolderPermission.CanEdit != (((int)FolderPermission.CanEdit) & ((int)permission))
                && (null == acc.GetUserRights<TorveNor.ServiceLayer.Services.Administration.PortalAdministratorModuleRight>()))
                && (false == acc.IsAdministrator()))
            {
                return new BaseActionType[] { };
            }

            // The only action offered; it is the grid's default action and opens an editor at
            // least 400 by 400.
            EditEntityAction edit = new EditEntityAction(typeof(HtmlToPdfSettings), "Edit", "Edits the EO.PDF settings object");
            edit.MinEditorHeight = 400;
            edit.MinEditorWidth = 400;
            edit.IsDefaultGridAction = true;
            
            return new BaseActionType[] { edit };
        }
    }
}

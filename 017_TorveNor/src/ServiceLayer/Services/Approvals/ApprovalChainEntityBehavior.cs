/*
 * Hooks approval chains into the rule and folder frameworks. ApprovalChainRuleBehavior is attached
 * to rules whose registration id has the form "chainId.levelId", as built by
 * ApprovalData.CreateApprovalRule. It locks the rule's settings and builds the rule's input
 * declaration from the stored chain's DataDescriptions, looking the chain up by the part of the id
 * before the first dot. ApprovalChainsFolderBehavior decides which actions an approval-chain
 * folder offers: a create action when the current account may add, plus the navigation actions the
 * framework proposed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class ApprovalChainRuleBehavior : DefaultRuleBehavior
    {
        public override string Name => "Approval Chain Rule";
        public override bool IsUserSettable => false;
        public override bool AllowUserToEditRuleInputData => false;
        public override bool CanChangeBehavior => false;
        public override bool CanChangeRuleType => false;
        public override bool CanChangeOutputData => base.CanChangeOutputData;
        public override bool AllowDirectServiceCall => base.AllowDirectServiceCall;
        public override bool CanAllowActions => false;

        /// <summary>
        /// Clears AllowActions before the base handler runs, in line with CanAllowActions being
        /// false, so the rule starts this behavior with actions disabled.
        /// </summary>
        public override void OnBehaviorAssigned(Rule r)
        {
            r.AllowActions = false;
            base.OnBehaviorAssigned(r);
        }

        /// <summary>
        /// Static and shared by every instance; it is used only to fetch chains by id when
        /// declaring rule inputs.
        /// </summary>
        private static ORM<ApprovalChainEntity> approvalChainORM = new ORM<ApprovalChainEntity>();

        /// <inheritdoc />
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            // A registration id "abc.level1" gives the chain id "abc". A null source, a null id or
            // an empty first segment makes the rule fall back to the base declaration.
            var approvalChainId = r.Source?.ComponentRegistrationId?.Split('.')?.FirstOrDefault();
            if (string.IsNullOrEmpty(approvalChainId))
            {
                return base.ProcessInputDeclaration(r, inputData);
            }

            var chainEntity = approvalChainORM.Fetch(approvalChainId);

            if (chainEntity == null)
            {
                //This approval chain was deleted.
                return null;
            }

            // The incoming inputData is ignored for chain rules. The inputs always mirror the
            // chain's current DataDescriptions, each converted to a DataDescription.
            return chainEntity.DataDescriptions.Select(ad => ad.ToDataDescription()).ToArray();
        }
    }

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class ApprovalChainsFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        /// <inheritdoc />
        public override BaseActionType[] GetFolderActions(Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> results = new List<BaseActionType>();

            // Effective permissions are resolved through a SystemUserContext, but for the current
            // account's id on this folder.
            FolderPermission permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            // This is a bitwise flag test, so the create action appears only if CanAdd is among
            // the effective permissions.
            if ((permissions & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                // The prototype entity is pre-bound to this folder, so the new chain is saved into
                // it through SaveApprovalChain.
                results.Add(new EditObjectAction(typeof(ApprovalChainEntity), "Create Approval Chain", "Adds a new approval chain", null, "Add Approval Chain", new ApprovalChainEntity { EntityFolderID = folder.FolderID }, ApprovalChainEntity.SaveApprovalChain)
                {
                    AllowGroupActions = false,
                    Order = 0,
                    OkActionName = "SAVE",
                    CancelActionName = null,
                    DisplayType = ActionDisplayType.Primary
                });
            }

            // Of the proposed actions, only NavigateToFolderAction entries are kept and everything
            // else is dropped. The create action, when present, stays first.
            results.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));

            return results.ToArray();
        }
    }
}

/*
 * Limits a system folder to SMS carrier entities and adds a "Create SMS Carrier" action to the
 * folder's actions for users who hold the add permission there. The action opens an editor on a
 * new carrier that already points at the folder. Saving the editor hands the edited object to
 * AddSMSCarrier, which stores it through the ORM.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// The folder of the SMS carriers that text notifications are mailed through; holds only
    /// carriers, and offers to create one to accounts that may add to it.
    /// </summary>
    public class SMSCarriersFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Every other entity type is refused, and so is null, because the type test is false
            // for null.
            return folderEntity is SMSCarrier;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Starts from the base behavior's actions. A null result from the base counts as an
            // empty list, so the create action can still be appended.
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The effective permission is read under a system context but for the current user's
            // account id. The mask test passes whenever the CanAdd bit is set, whatever other bits
            // the permission carries.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd)
                == FolderPermission.CanAdd)
            {
                // The template carrier has EntityFolderID set to this folder, so a carrier saved
                // from the editor belongs here. AddSMSCarrier is the callback that receives the
                // edited object.
                proposed.Add(new EditObjectAction(typeof(SMSCarrier), "Create SMS Carrier", "Creates an SMS carrier", null, "SMS Carrier", new SMSCarrier { EntityFolderID = folder.FolderID }, AddSMSCarrier) {
                    // Shown as a primary action with a SAVE button and no cancel label.
                    DisplayType = ActionDisplayType.Primary,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
            }
            return proposed.ToArray();
        }

        private void AddSMSCarrier(AbstractUserContext usercontext, object obj)
        {
            // A direct cast, so an object of any other type throws InvalidCastException. A null
            // passes the cast and is skipped below.
            SMSCarrier carrier = (SMSCarrier)obj;
            if (carrier != null)
            {
                // Stores the carrier as edited. Its folder comes from the EntityFolderID set on
                // the template.
                new ORM<SMSCarrier>().Store(carrier);
            }
        }
    }
}

/*
 * Represents the tagging module right held by an account or group, and offers a delete action to
 * anyone who can administrate this right type. GetEditActions records the entity the right belongs
 * to. DeleteRights later uses that recorded entity to remove the right from it, then deletes the
 * right record itself. The delete callback therefore depends on GetEditActions having run on the
 * same instance.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    [DataContract]
    public class TagModuleRight : AbstractModuleRights
    {
        /// <summary>
        /// Set by GetEditActions and null until then.
        /// </summary>
        private IORMEntity rightsEntity;

        public override BaseActionType[] GetEditActions(AbstractUserContext userContext, IORMEntity entity)
        {
            rightsEntity = entity;
            List<BaseActionType> actions = new List<BaseActionType>();

            Account acc = userContext.GetAccount();
            if(AbstractModuleRights.VerifyCanAdministrate(this.GetType(), acc))
            {
                actions.Add(new OkCancelAction("Delete", "Deletes tags module right", "Tags Module Right", new InvokeServiceMethod(DeleteRights), "Delete Tags Module Right", "Delete Tags Module Right"));
            }

            return actions.ToArray();
        }

        private void DeleteRights (AbstractUserContext usercontext, string entityid)
        {
            // If no Account or Group was recorded, only the right record is deleted.
            if (rightsEntity != null)
            {
                if (rightsEntity is Account)
                {
                    // The right is removed by its type's full name.
                    AccountService.Instance.RemoveModuleRights(usercontext, (rightsEntity as Account).AccountID, typeof(TagModuleRight).FullName);
                }

                if (rightsEntity is Group)
                {
                    GroupService.Instance.RemoveModuleRights(usercontext, (rightsEntity as Group).GroupId, typeof(TagModuleRight).FullName);
                }
            }

            ORM<TagModuleRight> orm = new ORM<TagModuleRight>();
            orm.Delete(this);
        }
    }
}

/*
 * Folder behavior that offers a single primary "Update Properties" action on a folder, whatever
 * actions were proposed. The action opens an edit form for an UpdateProperty tied to the folder's
 * ID, and on submit its delegate calls Store on the edited object.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid
{
    public class PropertyGridFlowBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // A new UpdateProperty carrying only FolderId is created on each call, so every form
            // starts from fresh values.
            actions.Add(new EditObjectAction(typeof(UpdateProperty), "Update Properties", "Testing property updates on value change", "", "Update Properties", new UpdateProperty {FolderId = folder.FolderID}, delegate (AbstractUserContext context, object o)
            {
                UpdateProperty up = o as UpdateProperty;
                up.Store();
            })
            { DisplayType = ActionDisplayType.Primary });
            return actions.ToArray();
        }
    }
}

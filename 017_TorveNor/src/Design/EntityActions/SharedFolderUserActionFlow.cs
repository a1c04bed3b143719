/*
 * A behavior for shared flows that users start as actions on a folder. It turns a FolderId input
 * into the engine's persistent folder settings and a loaded Folder value, and builds action
 * registrations for the given states.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    using Flow = TorveNor.Design.Flow.Flow;

    //user action for shared folder
    public class SharedFolderUserActionFlow : AbstractSharedFolderActionBehavior
    {
        /// <summary>
        /// A single ORM instance is shared by all behaviors of this type for folder lookups.
        /// </summary>
        static ORM<Folder> orm = new ORM<Folder>();
        public override string Name
        {
            get { return "Shared User Action Flow"; }
        }

        public override string Category
        {
            get
            {
                return "Case/State Flows";
            }
        }

        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            string id = data["FolderId"] as string;
            // With a folder id, the flow is tied to that folder and state changes are not recorded
            // automatically; without one, both keys are left unset.
            if (id != null)
            {
                data[FlowEngine.PERSISTENT_FOLDER_ID_NAME] = id;
                data[FlowEngine.AUTO_RECORD_STATE_CHANGES_NAME] = false;
            }

            if (id != null)
            {
                Folder folder = orm.Fetch(id);
                data["Folder"] = folder;
            }

            // The base runs last, so it sees the folder values set here.
            base.ProcessInputValues(flow, data);
        }

        public override AbstractRegisterSharedFlow RegisterSharedFlow(string flowId, string folderId, string[] stateNames)
        {
            // FlowId is set first, so its setter can fill the default entity and action names from
            // the flow.
            return new RegisterSharedActionFlow()
            {
                FlowId = flowId,
                ValidInStates = stateNames,
                EntityFolderID = folderId
            };
        }

        public override string CreateGalleryImage
        {
            get { return "behavior icons|user.svg"; }
        }

        public override string GetDescription()
        {
            return "Action Flows are user initiated flows that are dependent on the current state of the process. These will only appear if a process is in the defined state. These can be re-used and defined under multiple states.";
        }
    }
}

/*
 * A behavior for shared flows that run as state transitions. It extends the user action behavior
 * by declaring an extra State input, creating transition registrations, and loading a transition
 * registration's saved values into the state data after the base input handling.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.EntityActions
{
    using Flow = TorveNor.Design.Flow.Flow;

    public class SharedFolderStateTransitionFlow : SharedFolderUserActionFlow
    {
        public override string Name
        {
            get { return "Shared State Transition Flow"; }
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            DataDescription desc2 = new DataDescription(typeof(string), "State");

            // State is appended after everything the base declared, so it always comes last.
            return base.ProcessInputDeclaration(flow, inputData)
                .Concat(new[] { desc2 })
                .ToArray();
        }

        public override AbstractRegisterSharedFlow RegisterSharedFlow(string flowId, string folderId, string[] validInStates)
        {
            // FlowId is assigned first, and its setter may load the flow to set EntityName before
            // the states and folder are assigned.
            return new RegisterSharedTransitionFlow()
            {
                FlowId = flowId,
                ValidInStates = validInStates,
                EntityFolderID = folderId
            };
        }


        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            // The base runs first, so the registration's saved values overwrite any inputs of the
            // same name that it filled.
            base.ProcessInputValues(flow, data);

			string id = data[SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID] as string;
            if(!string.IsNullOrEmpty(id))
            {
				ORM<RegisterSharedTransitionFlow> orm = new ORM<RegisterSharedTransitionFlow>();

				RegisterSharedTransitionFlow shared = orm.Fetch(id);
				if(shared != null && shared.ExtraData != null)
                {
					// Every stored pair is copied, not only those that match declared inputs, and
					// each replaces any existing value of the same name.
					foreach(DataPair pair in shared.ExtraData)
                    {
						data[pair.Name] = pair.OutputValue;
					}
				}
			}
        }

        public override string CreateGalleryImage
        {
            get { return "behavior icons|network.svg"; }
        }

        public override string GetDescription()
        {
            return "These flows will automatically run when utilizing the Case Entity. It will be triggered when the state has been hit in the process of the defined state. These can be re-used and defined under multiple states.";
        }
    }
}

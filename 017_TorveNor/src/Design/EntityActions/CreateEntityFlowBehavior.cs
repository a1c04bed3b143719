/*
 * A flow behavior for creating entities that users cannot select; after the base save handling, it
 * sends a client event telling views to drop all cached folder data.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.EntityActions
{
    using Flow = TorveNor.Design.Flow.Flow;

	public class CreateEntityFlowBehavior : FolderAwareFlowBehavior
	{
		public override bool IsUserSettable { get { return false; } }

        public override void OnFlowSave(Flow f)
        {
            base.OnFlowSave(f);

            // The event carries the saved flow's id under the name FlowSaved.
            ClientEventsService.SendEvent("ClearAllFolderViewDataCache", new DataPair("FlowSaved", f.Id));
        }

        
	}
}

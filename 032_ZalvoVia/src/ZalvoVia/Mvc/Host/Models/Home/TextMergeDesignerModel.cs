/*
 * Text merge designer model that shows a single properties pane and loads its editing context from
 * the text merge session.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class TextMergeDesignerModel : AbstractDesignersModel
    {
        public string TextMergeId { get; set; }
        public string TextMergeSessionId { get; set; }
        
        public override void LoadSideBarGroup()
        {
            this.SideBarGroup = new SideBarGroup(new SideBarItem[] { new PropertyEditorSideBar("PROPERTIES") });
        }

        protected override ContextProviderNodeModel EditingContextLoader()
        {
            // Three service calls run in order: fetch the edit context for TextMergeSessionId,
            // register an editor on it, and snapshot the registered id. That registered id becomes
            // EditingContextID and, through the base getter, ContextId.
            var authToken = ContextHolder.GetCurrentUserContext();
            var contextId = ServiceHolder.TextMergeEditService
                .GetEditContextForTextMerge(authToken, TextMergeSessionId);

            string registeredContextId = ServiceHolder.ContextProviderService.RegisterEditor(authToken, contextId);
            var members = ServiceHolder.ContextProviderService.GetSnapshot(authToken, registeredContextId);
            var model = new ContextProviderNodeModel { EditingContextID = registeredContextId, ContextProviderNode = members };

            return model;
        }

    }
}

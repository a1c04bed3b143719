/*
 * Builds the designer model for a text merge. Its sidebar holds a single properties editor. The
 * editing context is created through the text merge and context provider services.
 */
using System.Web;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.CoreUtilities;
using RalroRel.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Text;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class TextMergeDesignerModel : AbstractDesignersModel
    {

        public string TextMergeId { get; set; }
        public string TextMergeSessionId { get; set; }

        public override void LoadSideBarGroup()
        {
            SideBarGroup = new SideBarGroup(new SideBarItem[]
            {
                new PropertyEditorSideBar("PROPERTIES")
            });
        }

        /// <summary>
        /// Returns null when there is no user context. Otherwise it fetches the edit context for
        /// TextMergeSessionId and registers it to get a context id. It then takes a snapshot under
        /// that id, so registration must come first, and returns the id and snapshot together.
        /// </summary>
        protected override ContextProviderNodeModel EditingContextLoader()
        {
            ContextProviderNodeModel result = null;

            var userContext = HttpContextProxy.Proxy?.UserContext;
            if (userContext != null)
            {
                var contextData = TextMergeEditService.Instance.GetEditContextForTextMerge(userContext, TextMergeSessionId);
                var contextId = ContextProviderService.Instance.RegisterEditor(userContext, contextData);
                var snapshot = ContextProviderService.Instance.GetSnapshot(userContext, contextId);

                result = new ContextProviderNodeModel { EditingContextID = contextId, ContextProviderNode = snapshot };
            }

            return result;
        }
    }

}

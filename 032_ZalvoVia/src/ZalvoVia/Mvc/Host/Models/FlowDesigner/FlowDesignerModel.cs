/*
 * Model for the flow designer page that takes the designer id through its constructor.
 * LoadSideBarGroup fills the inherited side bar with a toolbox and a property editor. No editing
 * context is supplied, because the loader returns null.
 */
using System.Web;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Models.FlowDesigner
{
    public class FlowDesignerModel : AbstractDesignersModel
    {
        public string FlowId { get; set; }

        public FlowDesignerModel(string id) {
            this.Id = id;
        }

        /// <summary>
        /// Reads the current user context and the cached "CURRENT_FOLDERID" value, defaulting to
        /// null, and leaves the model's state unchanged.
        /// </summary>
        public void Initialize() 
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

            string currentFolderId = UserSpecificCache.GetValue<string>("CURRENT_FOLDERID", null);
        }

        public override void LoadSideBarGroup() {
            // Items appear in array order: the toolbox first, then the property editor labelled
            // "PROPERTIES".
            SideBarGroup = new SideBarGroup(new SideBarItem[] {
                new ToolboxSideBarItem(),
                new PropertyEditorSideBar("PROPERTIES")
            });
        }

        protected override ContextProviderNodeModel EditingContextLoader() {
            return null;
        }
    }
}

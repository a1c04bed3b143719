/*
 * Holds the flow designer's model. The constructor stores the component id as Id, and Initialize
 * does nothing. The sidebar gets a toolbox and a property editor titled PROPERTIES. No editing
 * context is supplied.
 */
using ZalvoVia.Mvc.Host.Models.Home;
using Newtonsoft.Json;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.FlowDesigner
{
    public class FlowDesignerModel : AbstractDesignersModel
    {
        public string FlowId { get; set; }

        public FlowDesignerModel(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Called when the designer opens in a layer; the model keeps nothing more.
        /// </summary>
        public void Initialize()
        {
        }

        public override void LoadSideBarGroup()
        {
            SideBarGroup = new SideBarGroup(new SideBarItem[]
            {
                new ToolboxSideBarItem(),
                new PropertyEditorSideBar("PROPERTIES")
            });
        }

        /// <summary>
        /// Returning null means this designer gives no context provider node; FlowId plays no part
        /// in it.
        /// </summary>
        protected override ContextProviderNodeModel EditingContextLoader()
        {
            return null;
        }
    }
}

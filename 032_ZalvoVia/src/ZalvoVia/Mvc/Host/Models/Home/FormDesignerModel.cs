/*
 * Form designer view model that uses the given component id as Id and builds a properties,
 * messages and explorer sidebar.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class FormDesignerModel: AbstractDesignersModel
    {
        public string ElementId { get; set; }
        public string FolderId { get; set; }
        public bool IsPage { get; set; }
        public string FlowSessionId { get; set; }
        public string FlowStepId { get; set; }

        public FormDesignerModel(string componentId)
        {
            Id = componentId;
        }

        public void Initialize()
        {
        }

        public override void LoadSideBarGroup()
        {
            // Only this item implements IDesignerContextEditor, so only it gets a node model, an
            // empty one since EditingContextLoader is not overridden.
            var properties = new PropertyEditorSideBar("FORM PROPERTIES");
            var messages = new SidebarMessages("MESSAGES");
            var explorer = new SidebarExplorer("EXPLORER");

            this.SideBarGroup = new SideBarGroup(new SideBarItem[] { properties, messages, explorer });
        }
    }
}

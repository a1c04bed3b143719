/*
 * Base view model for designer pages. Each instance gets a generated DOM element id, and its
 * sidebar group is built lazily on the first read of SideBarGroup. Subclasses override
 * LoadSideBarGroup to assign the group and EditingContextLoader to supply an editing context. The
 * getter hands that context to the first sidebar item that implements IDesignerContextEditor and
 * copies its id into ContextId.
 */
using System.Linq;
using System.Web;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Properties;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public abstract class AbstractDesignersModel
    {
        private SideBarGroup _sideBarGroup = null;

        protected AbstractDesignersModel()
        {
            Id = Helpers.Helpers.GenerateDomElementId();
        }

        public string Id { get; protected set; }
        public string ContextId { get; set; }

        public string ThemeFilePath { get; set; }

        public SideBarGroup SideBarGroup
        {
            get
            {
                // Loading runs only while the field is null, so if LoadSideBarGroup leaves it
                // null, every later read calls it again.
                if (_sideBarGroup == null)
                {
                    LoadSideBarGroup();
                    if (_sideBarGroup != null)
                    {
                        var editorSideBar = _sideBarGroup.SideBarItems.FirstOrDefault(s => s is IDesignerContextEditor) as IDesignerContextEditor;
                        if (editorSideBar != null)
                        {
                            editorSideBar.NodeModel = EditingContextLoader();
                            // With no loaded context, the editor gets an empty node model instead
                            // of null, and ContextId keeps whatever value it had.
                            if (editorSideBar.NodeModel != null)
                                ContextId = editorSideBar.NodeModel.EditingContextID;
                            else
                                editorSideBar.NodeModel = new ContextProviderNodeModel();
                        }
                    }
                }
                
                return _sideBarGroup;
            }
            protected set
            {
                _sideBarGroup = value;
            }
        }

        public DesignerHeaderModel HeaderModel { get; set; }

        public virtual void LoadSideBarGroup()
        {
        }
        protected virtual ContextProviderNodeModel EditingContextLoader()
        {
            return null;
        }

    }
}

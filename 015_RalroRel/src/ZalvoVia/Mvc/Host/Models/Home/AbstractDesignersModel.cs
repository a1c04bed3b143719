/*
 * Abstract base for designer page models. Each instance gets a generated DOM id when it is built.
 * The sidebar group is built lazily on the first read of SideBarGroup, through the overridable
 * LoadSideBarGroup. After loading, the first sidebar item that is an IDesignerContextEditor
 * receives the node model returned by EditingContextLoader. Subclasses override those two hooks;
 * the base versions do nothing and return null.
 */
using System.Linq;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public abstract class AbstractDesignersModel
    {
        private SideBarGroup _sideBarGroup;

        protected AbstractDesignersModel()
        {
            Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
        }

        /// <summary>
        /// Dom id
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Id of the ContextProvider Editing the current element or SubElement being edited
        /// </summary>
        public string ContextId { get; set; }

        public string ThemeFilePath { get; set; }

        public SideBarGroup SideBarGroup
        {
            get
            {
                // If LoadSideBarGroup leaves the field null, every read of this property calls it
                // again. Only a non-null group is cached.
                if (_sideBarGroup == null)
                {
                    LoadSideBarGroup();
                    if(_sideBarGroup != null)
                    {
                        IDesignerContextEditor editor = _sideBarGroup.SideBarItems.FirstOrDefault(s => s is IDesignerContextEditor) as IDesignerContextEditor;
                        if(editor != null)
                        {
                            // The loader's model is assigned before the null check. A non-null
                            // model supplies ContextId. A null model is replaced with an empty
                            // ContextProviderNodeModel, so the editor never holds null and
                            // ContextId keeps its previous value.
                            editor.NodeModel = this.EditingContextLoader();
                            if (editor.NodeModel != null)
                            {
                                ContextId = editor.NodeModel.EditingContextID;
                            }
                            else
                            {
                                editor.NodeModel = new ContextProviderNodeModel();
                            }
                        }
                    }
                }
                return _sideBarGroup;
            }
            protected set { _sideBarGroup = value; }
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

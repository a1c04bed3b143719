using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using Welnotec.Components;
using System.Linq;
using System.Web.Mvc;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Base Model for Silver component model
    /// Each type of silver component should have it's own type
    /// </summary>
    public class SilverlightComponentModel
    {
        # region Public Properties

        /// <summary>
        /// If the component is rendered in design mode
        /// </summary>
        public bool IsInDesignMode { get; set; }

        /// <summary>
        /// If the component is rendered in preview mode
        /// </summary>
        public bool IsInPreviewMode { get; set; }

        /// <summary>
        /// The original silver component
        /// </summary>
        public object Component { get; private set; }


        /// <summary>
        /// Container that host the component
        /// </summary>
        public NorbeTix.UI.Forms.IFormContainer ParentContainer { get; set; }

        /// <summary>
        /// The folder id if the component is in a form
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// The Folder of the component if it is in a form
        /// </summary>
        public FolderViewData Folder { get; set; }

        /// <summary>
        /// Current page name if the component is in a form (not necessarily current page)
        /// </summary>
        public string CurrentPageName { get; set; }

        /// <summary>
        /// Current user context
        /// </summary>
        public AbstractUserContext UserContext { get; set; }

        /// <summary>
        /// Id of the background of a form if there is one
        /// </summary>
        public string FormBackgroundId { get; set; }

        /// <summary>
        /// IsForm
        /// </summary>
        public bool IsForm { get; set; }

        /// <summary>
        /// IsPage
        /// </summary>
        public bool IsPage { get; set; }

        /// <summary>
        /// Stores form data with key string id
        /// </summary>
        public Dictionary<string, object> FormData { get; set; }

        /// <summary>
        /// FormId, if the component is in a form
        /// </summary>
        public string FormId { get; set; }

        /// <summary>
        /// FormInstanceId a guid, if the component is in a form
        /// </summary>
        public string FormInstanceId { get; set; }

        public virtual bool InitiallyEnabled { get; private set; }
        public virtual bool InitiallyVisible { get; private set; }
        public string ConfigurationStorageId { get; set; }

        public virtual DecisionsSize CalculatedSize { get; private set; }

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="component">the original silver component</param>
        /// <param name="copyFromModel">copy properties from another model</param>
        public SilverlightComponentModel(object component, SilverlightComponentModel copyFromModel = null)
        {
            this.IsForm = false;
            this.FormData = null;
            this.FormId = string.Empty;
            this.Component = component;
            this.ParentContainer = null;
            if (copyFromModel != null)
            {
                this.Folder = copyFromModel.Folder;
                this.FolderId = copyFromModel.FolderId;
                this.CurrentPageName = copyFromModel.CurrentPageName;
                this.UserContext = copyFromModel.UserContext;
                this.FormBackgroundId = copyFromModel.FormBackgroundId;
                this.IsForm = copyFromModel.IsForm;
                this.IsPage = copyFromModel.IsPage;
                // FormData, Folder, UserContext and PageModel are shared by reference, so a change
                // through one model shows in the other.
                this.FormData = copyFromModel.FormData;
                this.FormId = copyFromModel.FormId;
                this.FormInstanceId = copyFromModel.FormInstanceId;
                this.ConfigurationStorageId = copyFromModel.ConfigurationStorageId;
                // If the model being copied from wraps a container, that container becomes this
                // model's parent. Otherwise the parent is inherited. This is how nesting passes
                // down the tree.
                this.ParentContainer = copyFromModel.Component as NorbeTix.UI.Forms.IFormContainer ?? copyFromModel.ParentContainer;
                // copyFromModel is never null inside this block, so these always copy the source
                // flags.
                IsInDesignMode = copyFromModel != null ? copyFromModel.IsInDesignMode : false;
                IsInPreviewMode = copyFromModel != null ? copyFromModel.IsInPreviewMode : false;
                this.PageModel = copyFromModel.PageModel;
            }
            
        }

        /// <summary>
        /// Because of the parent rule in the constructor, a clone of a container model gets that
        /// container as its own ParentContainer.
        /// </summary>
        public SilverlightComponentModel Clone()
        {
            return new SilverlightComponentModel(this.Component, this);
        }

        public SilverlightPageViewModel PageModel { get; set; }
    }
}

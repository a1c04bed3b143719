/*
 * Holds the render context for one form or page component: the component, its parent container,
 * folder, user context, form data and design, preview and view-only flags. A child model is made
 * by passing a parent model to the constructor, which copies the shared context. If the parent's
 * component is an IFormContainer, it becomes the child's parent container, so a tree of models
 * tracks the nearest enclosing container. InitiallyEnabled, InitiallyVisible and CalculatedSize
 * are virtual and are not assigned here; TypedSilverlightComponentModel overrides them.
 * DecisionsSize and SizeValue carry the resulting width and height in pixels or percent.
 */
using RalroRel.Models;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using Welnotec.Designers.Forms.Containers;
using Svg.Transforms;
using System.Collections.Generic;

namespace RalroRel.Overrides
{
    public class SilverlightComponentModel
    {
        public bool IsInDesignMode { get; set; }
        public string DesignerSessionId { get; set; }
        public bool IsInPreviewMode { get; set; }
        public object Component { get; private set; }
        public NorbeTix.UI.Forms.IFormContainer ParentContainer { get; set; }
        public string FolderId { get; set; }
        public FolderViewData Folder { get; set; }
        public string CurrentPageName { get; set; }
        public AbstractUserContext UserContext { get; set; }
        public string FormBackgroundId { get; set; }
        public bool IsForm { get; set; } = false;
        public bool IsPage { get; set; }
        public Dictionary<string, object> FormData { get; set; } = null;
        public string FormId { get; set; } = string.Empty;
        public string FormInstanceId { get; set; }
        public virtual bool InitiallyEnabled { get; private set; }
        public virtual bool InitiallyVisible { get; private set; }
        public string ConfigurationStorageId { get; set; }
        public virtual DecisionsSize CalculatedSize { get; private set; }
        public SilverlightPageViewModel PageModel { get; set; }
        public virtual bool IsViewOnlyMode { get; private set; }

        /// <summary>
        /// Without a source model only Component is set; FormId stays "", IsForm false, and
        /// FormData and ParentContainer stay null.
        /// </summary>
        public SilverlightComponentModel(object component, SilverlightComponentModel copyFromModel = null)
        {
            Component = component;
            ParentContainer = null;

            if (copyFromModel != null)
            {

                Folder = copyFromModel.Folder;
                FolderId = copyFromModel.FolderId;
                CurrentPageName = copyFromModel.CurrentPageName;
                UserContext = copyFromModel.UserContext;
                FormBackgroundId = copyFromModel.FormBackgroundId;
                IsForm = copyFromModel.IsForm;
                IsPage = copyFromModel.IsPage;
                // The dictionary object itself is shared, so an entry changed through one model is
                // seen by every model copied from it.
                FormData = copyFromModel.FormData;
                FormId = copyFromModel.FormId;
                FormInstanceId = copyFromModel.FormInstanceId;
                ConfigurationStorageId = copyFromModel.ConfigurationStorageId;
                // A child of a model whose component is a container gets that container as its
                // parent; otherwise it inherits the source's parent.
                ParentContainer = copyFromModel.Component as NorbeTix.UI.Forms.IFormContainer ?? copyFromModel.ParentContainer;

                IsInDesignMode = copyFromModel != null ? copyFromModel.IsInDesignMode : false;
                // An empty designer session id is stored as null.
                DesignerSessionId = !string.IsNullOrEmpty(copyFromModel.DesignerSessionId) ? copyFromModel.DesignerSessionId : null;
                IsInPreviewMode = copyFromModel != null ? copyFromModel.IsInPreviewMode : false;
                IsViewOnlyMode = copyFromModel != null ? copyFromModel.IsViewOnlyMode : false;
                PageModel = copyFromModel.PageModel;
            }
        }

        public SilverlightComponentModel Clone()
        {
            // Because this model is passed as the source, a clone of a container's model gets that
            // same container as its ParentContainer.
            return new SilverlightComponentModel(this.Component, this);
        }
    }

    public class DecisionsSize
    {
        public SizeValue Height { get; set; }
        public SizeValue Width { get; set; }
    }

    public struct SizeValue
    {
        public SizeValue(double value, DecisionsSizeType sizeType)
        {
            this.Value = value;
            this.SizeType = sizeType;
        }
        public double Value { get; set; }
        public DecisionsSizeType SizeType { get; set; }
        public override string ToString()
        {
            // Renders 100 with Percentage as "100%"; any other size type, such as 250 with Pixel,
            // renders as "250px".
            return string.Format("{0}{1}", Value, SizeType == DecisionsSizeType.Percentage ? "%" : "px");
        }
    }
}

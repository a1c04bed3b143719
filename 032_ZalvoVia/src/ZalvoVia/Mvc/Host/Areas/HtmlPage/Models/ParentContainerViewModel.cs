/*
 * Computes the identifiers a view uses to tie a rendered component to its parent container. It
 * reads the parent component id from the component model and derives a CSS class name and an
 * attribute string from it. Every value is an empty string when there is no usable parent.
 */
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using Welnotec.Components;
using System.Web.Mvc;
using NorbeTix.UI.Forms.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms.SilverVerticalStackFormComponentDesigner;
using NorbeTix.UI.Forms.SilverJsonGridComponentDesigner;
using NorbeTix.UI.Forms.SilverImageFormComponentDesigner;
using NorbeTix.UI.Forms.SilverHtmlValidationProviderComponentDesigner;
using NorbeTix.UI.Forms.SilverForeignKeyDropDownComponentDesigner;
using NorbeTix.UI.Forms.SilverFormValidationProviderComponentDesigner;
using Silver = NorbeTix.UI.Core.FormDesignerModel;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ParentContainerViewModel
    {
        public string ParentContainerId
        {
            get;
            private set;
        }

        public string ParentContainerClassName
        {
            get;
            private set;
        }

        public string ParentContainerAttributeName
        {
            get;
            private set;
        }

        /// <summary>
        /// Empty strings let views write the values directly even when no parent is found.
        /// </summary>
        public ParentContainerViewModel()
        {
            ParentContainerClassName = ParentContainerAttributeName = string.Empty;
            ParentContainerId = string.Empty;
        }

        public static ParentContainerViewModel GetParentContainerViewModel(SilverlightComponentModel model)
        {
            var viewModel = new ParentContainerViewModel();
            // Only parents that are SilverFormComponentBase instances contribute an id; any other
            // container gives the empty model.
            var parentContainer = model.ParentContainer as SilverFormComponentBase;
            if (parentContainer == null)
                return viewModel;
            viewModel.ParentContainerId = parentContainer.ComponentId;
            // For example, a parent id "abc" gives the class "p_c_id_abc".
            viewModel.ParentContainerClassName = string.Format("p_c_id_{0}", viewModel.ParentContainerId);
            // The same id gives data-parent-component-id=abc followed by a space, with no quotes
            // around the value.
            viewModel.ParentContainerAttributeName = string.Format("data-parent-component-id={0} ", viewModel.ParentContainerId);
            return viewModel;
        }
    }
}

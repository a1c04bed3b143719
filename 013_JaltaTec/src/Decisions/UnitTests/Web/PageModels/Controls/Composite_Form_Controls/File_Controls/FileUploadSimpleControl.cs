/*
 * Represents a single-file upload form control. It finds its container by class name within the
 * control's layout element and exposes upload helpers bound to that container. Subclasses can
 * override ContainerClassName to target a different container.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls;
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FileUploadSimpleControl : BaseSimpleFileControl
    {
        private CommonUploadFiles uploadFiles = null;

        public FileUploadSimpleControl(BasePage page, string id)
            : base(page, id)
        {

        }

        public override string ControlName
        {
            get
            {
                return "file-upload";
            }
        }

        /// <summary>
        /// Virtual so that derived upload controls can reuse the Container lookup with their own
        /// container class.
        /// </summary>
        protected virtual string ContainerClassName
        {
            get
            {
                return "dp-single-file-upload";
            }
        }

        protected IWebElement Container
        {
            get 
            {
                return ControlLayoutElement.FindElementSafe(By.ClassName(ContainerClassName));
            }
        }

        public CommonUploadFiles UploadFiles
        {
            get
            {
                // Created on first access and reused for the life of this control object;
                // Container is evaluated only at that point.
                if (uploadFiles == null)
                    uploadFiles = new CommonUploadFiles(this, Container);

                return uploadFiles;
            }
        }
    }
}
